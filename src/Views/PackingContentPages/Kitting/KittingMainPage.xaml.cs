/*
 * Builds a tabbed page whose tabs are added and removed in response to events from the task list
 * page. The task list and multi-task tabs are added at construction. The replacements page is
 * created up front but only added as a tab when the task list asks for it. Showing bulk tasks
 * hides the multi-task tab, and hiding them puts it back.
 */
using System;
using WelteNor.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views.PackingContentPages.Kitting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KittingMainPage : TabbedPage
    {
        /// <summary>
        /// Each page is created once and kept here, so removing a tab and adding it back reuses the
        /// same instance.
        /// </summary>
        TaskListPage taskListPage;
        ReplacementsListPage replacementsListPage;
        MultiTaskPage multiTaskPage;

        public KittingMainPage()
        {
            InitializeComponent();

            taskListPage = new TaskListPage();
            taskListPage.ShowReplacementsTabPage += TaskListPage_ShowReplacementsTabPage;
            taskListPage.HideReplacementsTabPage += TaskListPage_HideReplacementsTabPage;
            taskListPage.GoToReplacementTagPage += TaskListPage_GoToReplacementTagPage;
            taskListPage.ShowingBulkTasksChanged += TaskListPage_ShowingBulkTasksChanged;

            replacementsListPage = new ReplacementsListPage();
            multiTaskPage = new MultiTaskPage();

            Children.Add(taskListPage);
            Children.Add(multiTaskPage);

            CurrentPageChanged += TransfersMainPage_CurrentPageChanged;
            Appearing += TransfersMainPage_Appearing;
        }

        private void TaskListPage_ShowingBulkTasksChanged(bool value)
        {
            if (value)
            {
                Children.Remove(multiTaskPage);
            }
            else
            {
                if (!Children.Contains(multiTaskPage))
                {
                    // Index 1 restores construction order: the task list first, then the
                    // multi-task tab, then any replacements tab.
                    Children.Insert(1, multiTaskPage);
                }
            }
        }

        private void TaskListPage_GoToReplacementTagPage()
        {
            CurrentPage = replacementsListPage;
        }

        private void TaskListPage_HideReplacementsTabPage()
        {
            Children.Remove(replacementsListPage);
        }

        private void TaskListPage_ShowReplacementsTabPage()
        {
            // The check keeps repeated show events from adding the tab twice.
            if (!Children.Contains(replacementsListPage))
            {
                Children.Add(replacementsListPage);
            }
        }

        private async void TransfersMainPage_Appearing(object sender, EventArgs e)
        {
            
        }

        private async void TransfersMainPage_CurrentPageChanged(object sender, EventArgs e)
        {
            
        }
    }
}
