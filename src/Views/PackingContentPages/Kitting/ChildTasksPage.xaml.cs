/*
 * Xamarin.Forms page that lists the kitting child tasks held by its view model and pulls them one
 * by one. Each time the page appears, and on refresh, it reruns the view model's search. When the
 * search returns false, it asks for a destination bin, marks the kit complete, and leaves the
 * page. Selecting a task pushes a PullBulkPage. That page is told whether the task is the last
 * open one in the two checked posting groups and whether only one open task remains overall.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using WelteNor.ViewModels.PackingContentPages.Kitting;
using WelteNor.ViewModels.WarehouseContentPages.PullBulk;
using WelteNor.Views.WarehouseContentPages.PullBulk;
using KitCompleteException = WelteNor.ViewModels.PackingContentPages.Kitting.KitCompleteException;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace WelteNor.Views.PackingContentPages.Kitting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChildTasksPage : ContentPage
    {
        /// <summary>
        /// The same instance is the binding context, so the list shown and the list counted in
        /// Vm_TaskSelected are one source.
        /// </summary>
        public ChildTasksViewModel vm;
        public ChildTasksPage(ChildTasksViewModel _vm)
        {
            InitializeComponent();
            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";
            vm = _vm;
            BindingContext = vm;
            vm.TaskSelected += Vm_TaskSelected;
            // Appearing also fires on returning from the pushed PullBulkPage, so the list is
            // searched again after each pull.
            this.Appearing += ItemListPage_Appearing;
        }
        private async void ItemListPage_Appearing(object sender, EventArgs e)
        {
            try
            {
                if(await vm.Search() == false) //No Open Kitting Tasks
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
            string DestinationBin = null;
            // A cancelled or empty prompt repeats the loop, so the method only continues once some
            // bin text is given.
            while (DestinationBin == null || DestinationBin.Length == 0)
            {
                DestinationBin = await DisplayPromptAsync("KIT LOCATION", "Scan destination bin", "OK", "CANCEL", initialValue: "", keyboard: Keyboard.Text);
            }
            try
            {
                await vm.KitComplete(DestinationBin);
            }
            catch (KitCompleteException ex)
            {
                await DisplayAlert("ERROR", "Error setting kit complete: " + ex.Message, "OK");
                // Returning here skips PopAsync, so the page stays open after a failed completion.
                return;
            }
            catch (Exception)
            {
                await DisplayAlert("ERROR", "Unknown error", "OK");
                return;
            }
            await Navigation.PopAsync();
        }
        private async void Vm_TaskSelected(Models.Data.API.Navision.Tables.SelvaRen.RALRENOR_Daily_Production_Schedule task)
        {
            bool lastTask = false;
            bool lastMainTask = false;
            // For example, with task A (LCFGRM, open) and B (another group, open), selecting A
            // gives lastTask true but lastMainTask false.
            var openTasks = vm.Tasks.Where(t => (t.InvPostingGroup == "LCFGRM" || t.InvPostingGroup == "LCFGRMILG") && !t.KitComplete);
            if (openTasks != null && openTasks.Count() == 1 && openTasks.First().TaskID == task.TaskID)
            {
                lastTask = true;
            }
            // This counts open tasks in every posting group and does not check that the remaining
            // one is the selected task.
            if (vm.Tasks.Where(t => !t.KitComplete).Count() == 1)
            {
                lastMainTask = true;
            }
            PullBulkPage page = new PullBulkPage(new PullBulkViewModel(task, lastTask, lastMainTask, CallingPage.Kitting));
            await Navigation.PushAsync(page);
        }
        private async void RefreshToolbarItem_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (await vm.Search() == false) //No Open Kitting Tasks
                {
                    await KitComplete();
                }
            }
            catch (Exception)
            {
                await DisplayAlert("ERROR", "Could not load task list", "OK");
                // On a failed reload the page is left rather than showing a stale list.
                await Navigation.PopAsync();
            }
        }
    }
}
