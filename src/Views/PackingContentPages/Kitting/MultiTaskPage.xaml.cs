/*
 * Builds a list of kitting tasks from typed or scanned task IDs and hands that list to a
 * child-tasks page. The constructor creates and binds the view model and wires the continue
 * button's tap to ContinueAsync. Handlers for the view model's events are attached on Appearing
 * and detached on Disappearing, so alerts and refocusing only happen while this page is on screen.
 * Most paths end by refocusing the search entry so the next ID can be entered straight away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelteNor.ViewModels.PackingContentPages.Kitting;
using WelteNor.Views.PackingContentPages.Kitting;
using WelteNor.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Views.PackingContentPages.Kitting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiTaskPage : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and shared by every handler, so the task list survives
        /// navigating away and back.
        /// </summary>
        MultiTaskViewModel vm;
        readonly App app = (App)Application.Current;
        private ISoftwareKeyboardService _softwarekeyboardservice;
        /// <summary>
        /// Holds the last focused entry, set by ExtendedEntry_Focused; it stays null until an entry
        /// gains focus.
        /// </summary>
        private ExtendedEntry _currententry;
        public MultiTaskPage()
        {
            vm = new MultiTaskViewModel();

            // Set before InitializeComponent, so the bindings the XAML creates find this view
            // model already in place.
            BindingContext = vm;
            InitializeComponent();
            _softwarekeyboardservice = app.Softwarekeyboardservice;

            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";

            this.Appearing += ItemLookupPage_Appearing;
            this.Disappearing += TransfersFromBinPage_Disappearing;

            searchEntry.Focused += ExtendedEntry_Focused;

            ContinueButton.Title = "CONTINUE";

            ContinueButton.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            ContinueButton.FontSize = "18";
            ContinueButton.Value = "\uF061";
            ContinueButton.GestureRecognizers.Add
            (new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    await ContinueAsync(ContinueButton);
                })
            });
        }

        /// <summary>
        /// Also fires when the child-tasks page is pushed, so these handlers stay detached while
        /// that page is on top.
        /// </summary>
        private void TransfersFromBinPage_Disappearing(object sender, EventArgs e)
        {
            vm.DeletingTask -= Vm_DeletingTask;
            vm.DeletingTaskFailed -= Vm_DeletingTaskFailed;
            vm.DataRefreshed -= Vm_DataRefreshed;
            vm.TaskNotFound -= Vm_TaskNotFound;
            vm.TaskAlreadyInList -= Vm_TaskAlreadyInList;
        }

        private void Vm_DataRefreshed()
        {
            FocusTextBox();
        }
        private async void Vm_DeletingTaskFailed(RALRENOR_Daily_Production_Schedule task)
        {
            await DisplayAlert("ERROR", "Failed to remove " + task.TaskID + " from the task list!", "OK");
        }

        private async void Vm_DeletingTask(RALRENOR_Daily_Production_Schedule task)
        {
            if (await DisplayAlert("DELETING", "Are you sure you want to remove " + task.TaskID + " from the task list?", "YES", "NO"))
            {
                // The view model performs the removal and raises DeletingTaskFailed if it cannot.
                vm.DeleteConfirmed(task);
            }
            else
            {
                FocusTextBox();

            }
        }

        /// <summary>
        /// Navigates only when at least one task is listed; with an empty list it just refocuses
        /// the search entry.
        /// </summary>
        private async Task ContinueAsync(ContentView contentView)
        {
            await Helper.VibrateButtonClick(contentView);
            //Create the new vm for the child tasks
            //Pass in the selected list of tasks as the parent task lines
            //Navigate to the new page.


            if (vm.Tasks.Count > 0)
            {
                //Pass in the list of RALRENOR_Daily_Production_Schedule to the Multi Task Child Tasks ViewModel

                List<RALRENOR_Daily_Production_Schedule> list = vm.Tasks.ToList();

                MultiTaskChildTasksViewModel _vm = new MultiTaskChildTasksViewModel(list);
                // Lets the child view model empty this page's list; this subscription is not
                // removed by Disappearing, so it still works while the child page is shown.
                _vm.ClearMultiTaskList += _vm_ClearMultiTaskList;

                //Move to the Multi Task Child tasks page
                MultiTaskChildTasksPage page = new MultiTaskChildTasksPage(_vm);
                await Navigation.PushAsync(page);
            }
            else
            {
                FocusTextBox();
            }
        }

        private void _vm_ClearMultiTaskList()
        {
            vm.Tasks.Clear();
        }

        /// <summary>
        /// Pairs with the Disappearing handler, so each appearance adds exactly one subscription
        /// per event rather than stacking duplicates.
        /// </summary>
        private void ItemLookupPage_Appearing(object sender, EventArgs e)
        {
            vm.DeletingTask += Vm_DeletingTask;
            vm.DeletingTaskFailed += Vm_DeletingTaskFailed;
            vm.DataRefreshed += Vm_DataRefreshed;

            vm.TaskNotFound += Vm_TaskNotFound;
            vm.TaskAlreadyInList += Vm_TaskAlreadyInList;
            FocusTextBox();
        }

        private async void Vm_TaskAlreadyInList(string taskID)
        {
            await DisplayAlert("ALREADY IN LIST", "Task " + taskID + " is already in the list!", "OK"); ;
            FocusTextBox();
        }

        private async void Vm_TaskNotFound(string taskID)
        {
            await DisplayAlert("NOT AVAILABLE", "Task " + taskID + " not available to kit or does not exist!", "OK"); ;
            FocusTextBox();
        }

        private async void Entry_Completed(object sender, EventArgs e)
        {
            // Normalizes the input, so " ab12 " becomes "AB12"; an input of only spaces becomes
            // empty and no search runs.
            vm.SearchText = vm.SearchText.Trim().ToUpper();

            if (vm.SearchText.Length == 0) return;

            await vm.Search();
        }
        private void FocusTextBox()
        {
            searchEntry.Focus();
        }

        private async void Button_Clicked_2(object sender, EventArgs e)
        {
            try
            {
                await Helper.VibrateButtonClick(sender);

                String input = await DependencyService.Get<IQrScanningService>().ScanAsync();

                // A null scan result returns without touching the current search text.
                if (input == null)
                {
                    return;
                }

                vm.SearchText = input.Trim().ToUpper();

                if (vm.SearchText.Length == 0) return;

                await vm.Search();
            }
            catch (Exception)
            {
                // Any exception from the scan or the search clears the search text.
                vm.SearchText = "";
            }
        }
        private void ExtendedEntry_Focused(object sender, FocusEventArgs e)
        {
            _currententry = sender as ExtendedEntry;
        }
        private void KeyboardToolbarItem_Clicked(object sender, EventArgs e)
        {

            // Does nothing until an entry has been focused; otherwise it toggles the keyboard
            // based on the service's current visibility flag.
            if (_currententry != null)
            {
                if (_softwarekeyboardservice.IsKeyboardVisible)
                {
                    _currententry.HideKeyboard();
                }
                else
                {
                    _currententry.ShowKeyboard();
                }
            }
        }
    }
}
