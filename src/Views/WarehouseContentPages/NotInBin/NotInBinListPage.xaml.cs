/*
 * Shows the picking exclusions loaded by the view model and lets the user resolve each one. The
 * list reloads whenever the page appears and when the refresh button is pressed. Tapping an item
 * asks whether it is in its bin, stamps the chosen outcome with the user and local time, saves it
 * and reloads the list.
 */
using System;
using WelteNor.Models.Authenticate;
using WelteNor.Models.Data.API.AlmeviaARS.Tables;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

using WelteNor.ViewModels.SharedPages.NotInBin;

namespace WelteNor.Views.WarehouseContentPages.NotInBin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotInBinListPage : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and used as the binding context, so every handler works
        /// on the same list.
        /// </summary>
        NotInBinListViewModel vm;

        public NotInBinListPage()
        {
            InitializeComponent();

            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";
            vm = new NotInBinListViewModel();
            BindingContext = vm;

            vm.TaskSelected += Vm_TaskSelected;
            Appearing += ItemListPage_Appearing;
        }



        async void ItemListPage_Appearing(object sender, EventArgs e)
        {
            await UpdateList();
        }

        private async Task UpdateList()
        {
            try
            {
                await vm.Search();
            }
            catch (Exception exc)
            {
                // If loading fails, the page alerts the user and then closes.
                await DisplayAlert("ERROR", "Could not load list", "OK");
                await Navigation.PopAsync();
            }
        }


        private async void Vm_TaskSelected(Shipping_Picking_Exclusions task)
        {
            try
            {
                vm.SelectedTask = null;
                var result = await DisplayActionSheet("CHOOSE RESULT", "CANCEL", null, "IN BIN", "NOT IN BIN");

                // Either a null result or "CANCEL" leaves the item unchanged.
                if (result != null && result != "CANCEL")
                {
                    // Reads the user from the stored login response; if that entry is missing or
                    // the wrong type, the catch below reports it.
                    var username = ((Response)Application.Current.Properties["loginResponse"]).Username.ToUpper();

                    var now = DateTime.Now;

                    // "IN BIN" fills in the deletion fields, and "NOT IN BIN" fills in the
                    // acknowledgement fields instead.
                    if (result == "IN BIN")
                    {
                        task.Deleted = 1;
                        task.Deleted_Date = now.ToString("yyyyMMdd");
                        task.Deleted_Time = now.ToString("HH:mm:ss");
                        task.Deleted_Username = username;
                    }
                    else if (result == "NOT IN BIN")
                    {
                        task.Ack = 1;
                        task.Ack_Date = now.ToString("yyyyMMdd");
                        task.Ack_Time = now.ToString("HH:mm:ss");
                        task.Ack_Username = username;
                    }

                    // Saves the item, then reloads the list so it shows the change.
                    await vm.UpdateExclusion(task);

                    await UpdateList();
                }
            }
            catch (Exception exc)
            {
                // A failure skips the reload, so the list stays as it was.
                await DisplayAlert("ERROR", "Error updating shipping_picking_exclusions. " + exc.Message, "OK");
            }
        }


        async void RefreshToolbarItem_Clicked(object sender, EventArgs e)
        {
            await UpdateList();
        }
    }
}
