/*
 * A Xamarin.Forms page that walks the user through picking the components of the given production
 * orders, one component at a time. Each time the page appears, and again after each successful
 * pick, it asks the view model for the next component. The page closes itself when no component is
 * left or when loading fails. One entry takes the bin scan, then the item scan, then a quantity
 * prompt, before the view model records the pick. The vm field holds all scan state, and the
 * constructor gives it the order numbers before Appearing can fire.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelteNor.ViewModels.CablingContentPages;
using WelteNor.ViewModels.ShippingContentPages.PickSalesOrder;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views.CablingContentPages {
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CablingPickProductionOrderItem : ContentPage {
        /// <summary>
        /// Set only when no next item is found: true when nothing remains, false when the remaining
        /// components are held by no bin.
        /// </summary>
        public bool ClearForm { get; set; }

        public CablingPickProductionOrderItem(List<string> prodOrderNos)
        {
            InitializeComponent();
            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";
            // The order numbers are set before Appearing is subscribed, so the first load already
            // sees them.
            vm.ProdOrderNos = prodOrderNos;
            BindingContext = vm;
            Appearing += CablingPickProductionOrder_Appearing;
        }

        /// <summary>
        /// Also called directly after each pick. IsBusy stays true on every path that pops the page
        /// and is cleared only once an item has been loaded.
        /// </summary>
        private async void CablingPickProductionOrder_Appearing(object sender, EventArgs e)
        {
            vm.IsBusy = true;

            try
            {
                if (!await vm.GetNextItemToPickAsync())
                {
                    // Orders whose components no bin holds stay listed, to be picked once stock is there.
                    ClearForm = !vm.ComponentsLeftWithoutBin;
                    if (ClearForm)
                        await DisplayAlert("Complete", "There are no more items to pick", "OK");
                    else
                        await DisplayAlert("NO INVENTORY AVAILABLE", "No bin holds the components left to pick", "OK");
                    await Navigation.PopAsync();

                    return;
                }
            }
            catch (Exception)
            {
                await DisplayAlert("ERROR", "Could not load items to pick", "OK");
                await Navigation.PopAsync();
                return;
            }

            FocusTextBox();

            vm.IsBusy = false;
        }

        /// <summary>
        /// One entry takes both scans: the bin first, then the item, then the quantity is asked.
        /// </summary>
        private async void Entry_Completed(object sender, EventArgs e)
        {
            // The entry is emptied before any await, so the next scan starts blank even when an
            // alert follows.
            var text = vm.EntryText.Trim();
            vm.EntryText = "";

            if (text.Length == 0) return;

            // Bin stage, compared case-insensitively: scanning "a-01" against bin "A-01" passes. A
            // wrong bin leaves BinValidated false, so the next scan is again read as a bin.
            if (!vm.BinValidated)
            {
                if (text.ToUpper() == vm.ComponentToPick.BinCode.ToUpper())
                    vm.BinValidated = true;
                else
                    await DisplayAlert("WRONG BIN", "The bin location scanned was invalid. You scanned " + text + ".", "OK");
                FocusTextBox();
                return;
            }

            // Item stage, reached only after the bin is validated. Only CorrectItem leads on to
            // the quantity prompt.
            switch (await vm.Search(text))
            {
                case SearchResult.Error:
                    await DisplayAlert("ERROR", "Error getting item by cross reference", "OK");
                    FocusTextBox();
                    break;
                case SearchResult.IncorrectItem:
                    await DisplayAlert("INCORRECT ITEM", "You scanned " + text + ". The expected item was " + vm.ComponentToPick.ItemNo + ".", "OK");
                    FocusTextBox();
                    break;
                case SearchResult.CorrectItem:
                    await PickComponent();
                    break;
            }
        }

        private async Task PickComponent()
        {
            // Remaining caps the quantity. With max 5, "abc" makes TryParse set quantity to 0 and
            // "7" exceeds 5, so both ask again, while "3" leaves the loop.
            decimal max = vm.ComponentToPick.Remaining;
            decimal quantity = 0;
            // As the sales order pick: asks again until the quantity is within 1..max.
            while (quantity <= 0 || quantity > max)
            {
                string resultString = await DisplayPromptAsync("HOW MANY?", "Enter quantity you are picking (max of " + max.ToString("0.##") + ")", "OK", "CANCEL", null, -1, Keyboard.Numeric);
                if (resultString == null)
                {
                    await DisplayAlert("USER CANCELED OPERATION", "", "OK");
                    FocusTextBox();
                    return;
                }
                decimal.TryParse(resultString, out quantity);
            }

            // An empty string means success. Any other text is shown as an error, and the same
            // component stays current.
            string errorString = await vm.PickComponent(quantity);
            if (errorString.Length > 0)
            {
                await DisplayAlert("ERROR", errorString, "OK");
                FocusTextBox();
                return;
            }

            // Loads the next component, or closes the page when none is left.
            CablingPickProductionOrder_Appearing(this, EventArgs.Empty);
        }

        private void FocusTextBox()
        {
            if (vm.ScannerEntryVisible)
                scannerEntry.Focus();
            else
                keyboardEntry.Focus();
        }

        private void Button_Clicked_1(object sender, EventArgs e)
        {
            // Focus then follows whichever entry ScannerEntryVisible reports after the switch
            // command runs.
            vm.SwitchVisibility.Execute(null);

            if (vm.ScannerEntryVisible)
            {
                scannerEntry.Focus();
            }
            else
            {
                keyboardEntry.Unfocus();
                keyboardEntry.Focus();
            }
        }

        /// <summary>
        /// Created with the page and kept across every load and scan, so the validated bin and
        /// current component carry over between Entry_Completed calls.
        /// </summary>
        private CablingPickProductionOrderItemViewModel vm = new CablingPickProductionOrderItemViewModel();
    }
}
