/*
 * Shows the list of replacement tasks from ReplacementsListViewModel and reloads it each time the
 * page appears or the refresh toolbar item is clicked. When the view model raises TaskSelected,
 * the page pushes a PullBulkPage for that task. Any exception from a load shows an alert and then
 * pops this page.
 */
using System;
using WelteNor.Models.Data.API.AlmeviaARS.Tables;
using WelteNor.ViewModels.PackingContentPages.Kitting;
using WelteNor.ViewModels.WarehouseContentPages.PullBulk;
using WelteNor.Views.WarehouseContentPages.PullBulk;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views.PackingContentPages.Kitting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReplacementsListPage : ContentPage
    {
        /// <summary>
        /// Created once in the constructor; it is both the binding context and the object the load
        /// handlers search with.
        /// </summary>
        private ReplacementsListViewModel vm;

        public ReplacementsListPage()
        {
            InitializeComponent();
            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";
            vm = new ReplacementsListViewModel();
            BindingContext = vm;
            vm.TaskSelected += Vm_TaskSelected;
            // Appearing also fires on returning from the pushed PullBulkPage, so the list reloads
            // after each task.
            Appearing += ItemListPage_Appearing;
        }

        private async void ItemListPage_Appearing(object sender, EventArgs e)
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

        private async void Vm_TaskSelected(Packaging_Damaged_Log task)
        {
            bool pulledFromFlag = false;
            bool usingAuditInventory = false;
            // Both flags are passed as false, and CallingPage.Replacements tells the pull view
            // model which page opened it.
            var pp = new PullBulkPage(new PullBulkViewModel(task, pulledFromFlag, usingAuditInventory, WelteNor.ViewModels.WarehouseContentPages.PullBulk.CallingPage.Replacements));
            await Navigation.PushAsync(pp);
        }

        private async void RefreshToolbarItem_Clicked(object sender, EventArgs e)
        {
            try
            {
                // This is the same load-and-pop-on-failure path as the Appearing handler.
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
