/*
 * Shows the order lines to pick and sends a chosen line to a page for picking or unpicking it.
 * Each time the page appears, or the refresh toolbar item is clicked, it asks the view model to
 * search. When the search returns false, it completes picking, shows any error text returned, and
 * goes back to the previous page. A failure while loading also shows an alert and goes back.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelteNor.ViewModels.ShippingContentPages.PickSalesOrder;
using System;
using System.Threading.Tasks;
using System.Linq;
using WelteNor.ViewModels.ShippingContentPages;
using WelteNor.Models.Data.API.Navision.Tables;

namespace WelteNor.Views.ShippingContentPages.PickSalesOrder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderLineListPage : ContentPage
    {
        public OrderLineListViewModel vm;

        public OrderLineListPage(OrderLineListViewModel _vm)
        {
            InitializeComponent();
            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";

            vm = _vm;
            BindingContext = vm;


            // The view model raises this event with the chosen line, and the handler pushes the
            // next page.
            vm.OrderLineSelected += Vm_OrderLineSelected;
            Appearing += ItemListPage_Appearing;
        }

        private async void ItemListPage_Appearing(object sender, EventArgs e)
        {
            await RefreshList();
        }

        async Task RefreshList()
        {
            try
            {
                // A false result from Search means picking for this order is finished.
                if (!await vm.Search())
                {
                    var res = await vm.DonePicking();
                    // Any non-empty text from DonePicking is treated as an error message.
                    if (res.Length > 0)
                    {
                        await DisplayAlert("ERROR", "Could not complete picking. " + res, "OK");
                    }

                    await Navigation.PopAsync();
                }
            }
            catch (Exception)
            {
                await DisplayAlert("ERROR", "Could not load items to pick", "OK");
                await Navigation.PopAsync();
            }

        }

        private async void Vm_OrderLineSelected(OrderProcessMonitor orderLine)
        {
            bool isLastLine = false;
            // isLastLine is true only when exactly one line is not yet PickComplete.
            if (vm.OrderLines.Where(t => !t.PickComplete).Count() == 1)
                isLastLine = true;

            // Overpicked lines open UnPickItemPage, and all other lines open PickItemPage.
            if(orderLine.Overpicked)
            {
                var page = new UnPickItemPage(new PickItemViewModel(orderLine, isLastLine));
                await Navigation.PushAsync(page);
            }
            else
            {
                var page = new PickItemPage(new PickItemViewModel(orderLine, isLastLine));
                await Navigation.PushAsync(page);
            }
           
        }

        private async void RefreshToolbarItem_Clicked(object sender, EventArgs e)
        {
            await RefreshList();
        }

    }
}
