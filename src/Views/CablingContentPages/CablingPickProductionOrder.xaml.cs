/*
 * Collects production order numbers from a scanner or keyboard entry, loads each order's lines
 * through the view model into a shared list, and lets the user remove whole orders from it.
 * Picking passes the distinct order numbers to the next page; when that page disappears, its
 * ClearForm flag decides whether the list is emptied. After each entry, focus returns to whichever
 * input the view model marks visible.
 */
using System;
using System.Linq;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.ViewModels.CablingContentPages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views.CablingContentPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CablingPickProductionOrder : ContentPage
	{
        CablingPickProductionOrderViewModel vm = new CablingPickProductionOrderViewModel();
		public CablingPickProductionOrder ()
		{
			InitializeComponent();
            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";
            this.BindingContext = vm;
            this.Appearing += CablingPickProductionOrder_Appearing;
		}

        private void CablingPickProductionOrder_Appearing(object sender, EventArgs e)
        {
            if (vm.ScannerEntryVisible)
                scannerEntry.Focus();
            else
                keyboardEntry.Focus();
        }

        async void Entry_Completed(object sender, EventArgs e)
        {
            // Trimming and uppercasing make " ab1 " and "AB1" match the same listed order; the
            // field is cleared before any await so it is empty for the next scan even if loading
            // fails.
            var prodOrderNo = vm.ProductionOrderNumber.Trim().ToUpper();
            vm.ProductionOrderNumber = "";

            // Blank input ends here, after clearing but without refocusing.
            if (prodOrderNo.Length == 0) return;

            try
            {
                // The duplicate check runs before AddOrder, so an order already listed is never
                // loaded twice.
                if (vm.ProdOrderLines.Any(l => l.ProdOrderNo == prodOrderNo))
                    await DisplayAlert("ALREADY IN LIST", "Order " + prodOrderNo + " is already in the list!", "OK");
                else if (!await vm.AddOrder(prodOrderNo))
                    await DisplayAlert("NOT AVAILABLE", "Order " + prodOrderNo + " not available to pick or does not exist!", "OK");
            }
            catch (Exception)
            {
                // Any exception from AddOrder or the alerts lands here.
                await DisplayAlert("ERROR", "Could not load order " + prodOrderNo, "OK");
            }

            CablingPickProductionOrder_Appearing(this, EventArgs.Empty);
        }

        /// <summary>
        /// The remove button sits on the order's first line and takes all of its lines away.
        /// </summary>
        void Button_Clicked(object sender, EventArgs e)
        {
            var prodOrderNo = ((Prod_Order_Line)((Button)sender).BindingContext).ProdOrderNo;
            // ToList takes a snapshot, since removing from the collection while enumerating it
            // would throw.
            foreach (var line in vm.ProdOrderLines.Where(l => l.ProdOrderNo == prodOrderNo).ToList())
                vm.ProdOrderLines.Remove(line);
        }

        async void ButtonPickOrders_Clicked(object sender, EventArgs e)
        {
            // Distinct is needed because one order contributes several lines.
            var nextPage = new CablingPickProductionOrderItem(vm.ProdOrderLines.Select(l => l.ProdOrderNo).Distinct().ToList());
            nextPage.Disappearing += NextPage_Disappearing;
            await Navigation.PushAsync(nextPage);
        }

        /// <summary>
        /// The list is kept when picking stopped early, and cleared once every component is picked.
        /// </summary>
        void NextPage_Disappearing(object sender, EventArgs e)
        {
            if (((CablingPickProductionOrderItem)sender).ClearForm)
                vm.ProdOrderLines.Clear();
        }
        void Button_Clicked_1(object sender, EventArgs e)
        {
            // After the command runs, focus follows the entry the view model now reports visible.
            vm.SwitchVisibility.Execute(null);
            if (vm.ScannerEntryVisible)
                scannerEntry.Focus();
            else
            {
                keyboardEntry.Unfocus();
                keyboardEntry.Focus();
            }
        }
    }
}
