/*
 * A Xamarin.Forms page that lists the child tasks of a multi-task kit and opens a bulk-pull page
 * for whichever task the view model reports as selected. Each time the page appears, or the
 * refresh toolbar item is clicked, it reloads the list through vm.Search, and a false result
 * starts the kit-complete flow. The page handles the view model's TaskSelected event, and for each
 * pull page it opens it also handles that page's ClearMultiTaskList event, passing it back to
 * vm.ClearMultiTaskListTrigger.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelteNor.ViewModels.PackingContentPages.Kitting;
using WelteNor.Models.Data.API;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using System.Threading.Tasks;
using WelteNor.Models;
using WelteNor.CustomControls;
using WelteNor.Converters;
using WelteNor.ViewModels.WarehouseContentPages.PullBulk;
using WelteNor.Views.WarehouseContentPages.PullBulk;
using KitCompleteException = WelteNor.ViewModels.PackingContentPages.Kitting.KitCompleteException;

namespace WelteNor.Views.PackingContentPages.Kitting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiTaskChildTasksPage : ContentPage
    {
        public MultiTaskChildTasksViewModel vm;

        public MultiTaskChildTasksPage(MultiTaskChildTasksViewModel _vm)
        {
            InitializeComponent();
            this.BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";
            vm = _vm;
            BindingContext = vm;
            vm.TaskSelected += Vm_TaskSelected;
            // Appearing fires again when a pushed pull page is popped, so the list reloads after
            // each pull.
            Appearing += ItemListPage_Appearing;
        }

        private async void ItemListPage_Appearing(object sender, EventArgs e)
        {
            try
            {
                if(!await vm.Search())
                {
                    await KitComplete();
                }
            }
            catch (Exception)
            {
                await DisplayAlert("ERROR", "Could not load components to pull", "OK");
                await Navigation.PopAsync();
            }
        }

        private async Task KitComplete()
        {
            string binContent = null;
            // DisplayPromptAsync returns null on CANCEL, so cancelling or submitting an empty
            // value just reopens the prompt until a bin is scanned.
            while (binContent == null || binContent.Length == 0)
            {
                binContent = await DisplayPromptAsync("KIT LOCATION", "Scan destination bin", "OK", "CANCEL");
            }
            try
            {
                // Both catch branches return before PopAsync, so after a failure the user stays on
                // this page and can retry with refresh.
                await vm.KitComplete(binContent);
            }
            catch (KitCompleteException ex)
            {
                await DisplayAlert("ERROR", "Error setting kit complete: " + ex.Message, "OK");
                return;
            }
            catch (Exception ex)
            {
                await DisplayAlert("ERROR", "Unknown error", "OK");
                return;
            }
            await Navigation.PopAsync();
        }

        private async void Vm_TaskSelected(RALRENOR_Daily_Production_Schedule task)
        {
            bool PullBulkTask = false;
            bool IsMutliTaskParent = false;
            bool IsLastMultiTask = false;
            // The count includes the selected task if it is still open, so it is treated as parent
            // only when it is the last open task with its ReferencedTaskID; for example, with
            // three open tasks sharing one reference, only the third pick is flagged.
            if (vm.Tasks.Where(t => (!t.KitComplete && t.ReferencedTaskID == task.ReferencedTaskID)).Count() == 1)
            {
                IsMutliTaskParent = true;
            }
            // True only when exactly one task in the whole list is still not kit-complete.
            if (vm.Tasks.Where(t => (!t.KitComplete)).Count() == 1)
            {
                IsLastMultiTask = true;
            }
            PullBulkViewModel p = new PullBulkViewModel(task, PullBulkTask, IsMutliTaskParent, CallingPage.MultiKit) { LastMultiTask = IsLastMultiTask };
            // The pull page receives the TaskIDs of every entry in TasksToPullBulk, not just the
            // selected task.
            p.MultiTaskParentTaskNumbers = vm.TasksToPullBulk.Select(t => t.TaskID).ToList();
            p.ClearMultiTaskList += Pbvm_ClearMultiTaskList;
            PullBulkPage pbc = new PullBulkPage(p);
            await Navigation.PushAsync(pbc);
        }

        private void Pbvm_ClearMultiTaskList()
        {
            vm.ClearMultiTaskListTrigger();
        }

        /// <summary>
        /// This runs the same flow as the Appearing handler; only the error text differs.
        /// </summary>
        private async void RefreshToolbarItem_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                if (!await vm.Search())
                {
                    await KitComplete();
                }
            }
            catch (Exception)
            {
                await DisplayAlert("ERROR", "Could not load task list", "OK");
                await Navigation.PopAsync();
            }
        }
    }
}
