/*
 * Shows a list of child tasks, loading it through the view model whenever the page appears or the
 * refresh item is tapped, and returns to the previous page if loading throws. When the view model
 * raises its selection event, the page opens a pull page for that task. The pull page also gets a
 * flag computed from the current task list.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using System.Linq;
using WelteNor.ViewModels.WarehouseContentPages.PullBulk;

namespace WelteNor.Views.WarehouseContentPages.PullBulk
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BulkChildTasksPage : ContentPage
    {
        public BulkChildTasksViewModel vm;

        public BulkChildTasksPage(BulkChildTasksViewModel _vm)
        {
            InitializeComponent();

            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";
            vm = _vm;
            BindingContext = vm;
            vm.TaskSelected += Vm_TaskSelected;
            // Appearing fires on every display, so returning from the pull page reloads the list.
            Appearing += ItemListPage_Appearing;
        }

        async void ItemListPage_Appearing(object sender, EventArgs e)
        {
            try
            {
                await vm.Search();
            }
            catch (Exception)
            {
                await DisplayAlert("ERROR", "Could not load components to pull", "OK");
                await Navigation.PopAsync();
            }
        }

        async void Vm_TaskSelected(RALRENOR_Daily_Production_Schedule task)
        {
            bool oneOfChildIsLifex = false;

            // True only when exactly one matching task is still incomplete; zero or two such tasks
            // leave it false.
            if (vm.Tasks.Where(t => (t.InvPostingGroup == "LCFGRM" || t.InvPostingGroup == "LCFGRMILG") && t.KitComplete == false).Count() == 1)
            {
                oneOfChildIsLifex = true;
            }

            // The same flag is passed as both boolean arguments.
            PullBulkPage p = new PullBulkPage(new PullBulkViewModel(task, oneOfChildIsLifex, oneOfChildIsLifex, CallingPage.PullingBulk));
            await Navigation.PushAsync(p);
        }

        async void RefreshToolbarItem_Clicked(object sender, EventArgs e)
        {
            try
            {
                await vm.Search();
            }
            catch (Exception)
            {
                await DisplayAlert("ERROR", "Could not load task list", "OK");
                await Navigation.PopAsync();
            }
        }
    }
}
