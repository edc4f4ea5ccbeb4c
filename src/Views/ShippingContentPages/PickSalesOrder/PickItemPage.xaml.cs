/*
 * Drives a picking screen: the user confirms a bin, then scans or types an item, enters a
 * quantity, and the pick is recorded through the view model. Bin checks set BinValidated and clear
 * BinNull on the view model, and FocusTextBox reads those two flags after each step to pick the
 * entry that gets focus. A correct item leads to a quantity prompt capped by the outstanding and
 * first-bin quantities, and a successful pick pops the page. When the line is the last one and is
 * fully picked, DonePicking runs and the page below is also removed. The not-in-bin tap pops the
 * page once the view model reports success.
 */
using System;
using System.ComponentModel.Design;
using System.Threading.Tasks;
using WelteNor.Interfaces;

using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

using WelteNor.ViewModels.ShippingContentPages.PickSalesOrder;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views.ShippingContentPages.PickSalesOrder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickItemPage : ContentPage
    {
        /// <summary>
        /// The software keyboard service used by the toolbar toggle is taken from the running App
        /// instance.
        /// </summary>
        private readonly App app = (App)Application.Current;
        private PickItemViewModel vm;
        private ISoftwareKeyboardService _softwarekeyboardservice;
        /// <summary>
        /// Set by ExtendedEntry_Focused; while it is null the keyboard toolbar item does nothing.
        /// </summary>
        private ExtendedEntry _currententry = null;
        public PickItemPage(PickItemViewModel _vm)
        {
            InitializeComponent();
            _softwarekeyboardservice = app.Softwarekeyboardservice;
            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";
            vm = _vm;
            BindingContext = vm;
            Appearing += ItemLookupPage_Appearing;
            searchEntry.Focused += ExtendedEntry_Focused;

            NotInBinButton.Title = "Not In Bin";
            NotInBinButton.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            NotInBinButton.FontSize = "18";
            NotInBinButton.Value = "\uf53e";
            // Each tap vibrates the view and then runs the not-in-bin request.
            NotInBinButton.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(async () => await NotInBinAsync(NotInBinButton)) });
        }

        private async Task NotInBinAsync(ContentView contentView)
        {
            await Helper.VibrateButtonClick(contentView);

            try
            {
                // A false result is turned into an exception so both failure paths show the same
                // alert and restore focus; only success pops the page.
                bool result = await vm.NotInBin();
                if (!result)
                {
                    throw new Exception();
                }
                await Navigation.PopAsync();
            }
            catch (Exception)
            {
                await DisplayAlert("ERROR", "Error creating Shipping_Picking_Exclusions", "OK");
                FocusTextBox();
            }
        }

        /// <summary>
        /// Focus is set on every appearance, so which entry is ready depends on the current bin
        /// flags.
        /// </summary>
        private void ItemLookupPage_Appearing(object sender, EventArgs e)
        {
            FocusTextBox();
        }

        private async void Entry_Completed(object sender, EventArgs e)
        {
            await Search();
        }

        private async Task Search()
        {
            // Empty search text skips the lookup and only restores focus.
            if (vm.SearchText.Length == 0)
            {
                FocusTextBox();
                return;
            }

            SearchResult result = await vm.Search();
            switch (result)
            {
                case SearchResult.Error:
                    await DisplayAlert("ERROR", "Error getting item by cross reference", "OK");
                    FocusTextBox();
                    break;
                case SearchResult.IncorrectItem:
                    string text;
                    // With no matching items the message names only the expected item; otherwise
                    // items A and B give "You scanned A or B. The expected item was C.", where
                    // Substring drops the trailing " or " (four characters).
                    if (vm.MatchingItems == null || vm.MatchingItems.Count == 0)
                    {
                        text = "Could not determine item number. The expected item was " + vm.OrderLine.ItemNo + ".";
                    }
                    else
                    {
                        text = "You scanned ";
                        foreach (Item i in vm.MatchingItems)
                        {
                            text += i.No + " or ";
                        }
                        text = text.Substring(0, text.Length - 4);
                        text += ". The expected item was " + vm.OrderLine.ItemNo + ".";
                    }
                    await DisplayAlert("INCORRECT ITEM", text, "OK");
                    FocusTextBox();
                    break;
                case SearchResult.CorrectItem:
                    await PickItem();
                    break;
            }
        }

        private async Task PickItem()
        {
            // The loop repeats until a value greater than zero and at most max is entered, or the
            // user cancels. Non-numeric input re-prompts without a message, and empty input
            // becomes "0", which fails the range check and also re-prompts.
            bool inputValid = false;
            decimal inputDecimal = 0;
            while (!inputValid)
            {
                // max is the smaller of the outstanding quantity and the quantity available in the
                // first bin: outstanding 10 with 4 available gives max 4. The "0.##" format shows
                // at most two decimals.
                decimal max = vm.OrderLine.OutstandingQuantityToPick;
                if (vm.OrderLine.AvailableInFirstBin < max)
                {
                    max = vm.OrderLine.AvailableInFirstBin;
                }

                string resultString = await DisplayPromptAsync("HOW MANY?", "Enter quantity you are picking (max of " + max.ToString("0.##") + ")", "OK", "CANCEL", null, -1, Keyboard.Numeric);
                if (resultString == null)
                {
                    await DisplayAlert("USER CANCELED OPERATION", "", "OK");
                    FocusTextBox();
                    return;
                }
                else
                {
                    if (resultString == "")
                    {
                        resultString = "0";
                    }
                    if (!decimal.TryParse(resultString, out inputDecimal))
                    {
                        continue;
                    }
                    if (inputDecimal > 0 && inputDecimal <= max)
                    {
                        inputValid = true;
                    }
                }
            }

            if (inputDecimal == 0)
            {
                return;
            }

            // A non-empty string is an error message to show; an empty string means the pick
            // succeeded.
            string errorString = await vm.PickItem(inputDecimal);
            if (errorString.Length > 0)
            {
                await DisplayAlert("ERROR", errorString, "OK");
                FocusTextBox();
                return;
            }

            // Finishing runs only when this is the last line and the entered amount equals the
            // outstanding quantity as read at this point.
            if (vm.LastOrderLineToPick && vm.OrderLine.OutstandingQuantityToPick == inputDecimal)
            {
                try
                {
                    string result = await vm.DonePicking();
                    if (result.Length > 0)
                    {
                        await DisplayAlert("ERROR", result, "OK");
                        FocusTextBox();
                        return;
                    }
                }
                catch (Exception)
                {
                    await DisplayAlert("ERROR", "Unknown error", "OK");
                    FocusTextBox();
                    return;
                }

                // Removes the page directly below this one, so the PopAsync that follows returns
                // two levels back.
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
            }

            await Navigation.PopAsync();
        }

        /// <summary>
        /// Scans an item code into the search text and runs the same search as typed input. An
        /// empty scan result changes nothing, and any exception clears the search text.
        /// </summary>
        private async void Button_Clicked_2(object sender, EventArgs e)
        {
            try
            {
                await Helper.VibrateButtonClick(sender);
                IQrScanningService qrScanningService = DependencyService.Get<IQrScanningService>();
                var result = await qrScanningService.ScanAsync();
                if (result == "")
                {
                    return;
                }
                vm.SearchText = result;
                await Search();
            }
            catch (Exception)
            {
                vm.SearchText = "";
            }
        }

        private void ExtendedEntry_Focused(object sender, FocusEventArgs e)
        {
            _currententry = sender as ExtendedEntry;
        }

        /// <summary>
        /// Hides or shows the keyboard on the last focused entry, depending on whether the service
        /// reports it as visible.
        /// </summary>
        private void KeyboardToolbarItem_Clicked(object sender, EventArgs e)
        {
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

        /// <summary>
        /// The typed bin is trimmed and compared with FirstBinWithAvailableInventory, ignoring
        /// case. A match sets the flags so that FocusTextBox moves focus to the search entry after
        /// a 100 ms wait, and a mismatch shows the scanned value.
        /// </summary>
        private async void binEntry_Completed(object sender, EventArgs e)
        {
            vm.BinText = vm.BinText.Trim();
            if (vm.BinText.ToUpper() == vm.OrderLine.FirstBinWithAvailableInventory.ToUpper())
            {
                vm.BinValidated = true;
                vm.BinNull = false;
                await Task.Delay(100);
                FocusTextBox();
            }
            else
            {
                await DisplayAlert("WRONG BIN", "The bin location scanned was invalid. You scanned " + vm.BinText + ".", "OK");
                FocusTextBox();
            }
        }

        /// <summary>
        /// The scanned bin follows the same match rule as the typed one, but it is not trimmed and
        /// waits 10 ms before focusing. An empty scan result changes nothing, and any exception
        /// clears the bin text.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Helper.VibrateButtonClick(sender);
                IQrScanningService qrScanningService = DependencyService.Get<IQrScanningService>();
                var result = await qrScanningService.ScanAsync();
                if (result == "")
                {
                    return;
                }
                vm.BinText = result;
                if (vm.BinText.ToUpper() == vm.OrderLine.FirstBinWithAvailableInventory.ToUpper())
                {
                    vm.BinValidated = true;
                    vm.BinNull = false;
                    await Task.Delay(10);
                    FocusTextBox();
                }
                else
                {
                    await DisplayAlert("WRONG BIN", "The bin location scanned was invalid", "OK");
                    FocusTextBox();
                }
            }
            catch (Exception)
            {
                vm.BinText = "";
            }
        }

        /// <summary>
        /// Both checks run in order, so when both flags are true the search entry takes focus last.
        /// When neither flag is set, no entry is focused.
        /// </summary>
        private void FocusTextBox()
        {
            if (vm.BinNull)
            {
                vm.BinText = "";
                binEntry.Focus();
            }

            if (vm.BinValidated)
            {
                vm.SearchText = "";
                searchEntry.Focus();
            }
        }
    }
}
