/*
 * Code-behind for a Xamarin.Forms page that moves items into a bin: the user first fixes a target
 * bin by typing or scanning, then searches items and enters the quantity to put into that bin. The
 * constructor makes the view model the binding context and sets up two shared buttons, Transfer
 * All and Change Bin, with tap commands. Appearing subscribes handlers to eleven view-model events
 * and Disappearing removes the same eleven. Those handlers show alerts or prompts, call back into
 * the view model, and then call FocusTextBox, which picks the bin or search entry from the view
 * model's bin state.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelteNor.ViewModels.WarehouseContentPages.Transfers;
using WelteNor.Interfaces;
using System.Windows.Input;
using WelteNor.Models.Data.API.AlmeviaARS.Tables;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace WelteNor.Views.WarehouseContentPages.Transfers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransfersToBinPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and shared by every handler; all searches, transfers and
        /// focus decisions read its state.
        /// </summary>
        TransfersToBinViewModel vm;
        readonly App app = (App)Application.Current;
        ISoftwareKeyboardService _softwarekeyboardservice;
        /// <summary>
        /// Last ExtendedEntry that received focus; null until one of the two entries is focused,
        /// and read only by the keyboard toggle.
        /// </summary>
        private ExtendedEntry _currententry;

        public TransfersToBinPage(TransfersToBinViewModel _vm)
        {
            vm = _vm;
            // Set before InitializeComponent, so the elements it creates inherit the view model as
            // their binding context.
            BindingContext = vm;

            InitializeComponent();

            // Read once here; the toolbar toggle asks it whether the soft keyboard is showing.
            _softwarekeyboardservice = app.Softwarekeyboardservice;

            this.BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";

            // Subscribing to view-model events on each appearance and removing them on each
            // disappearance keeps every handler attached at most once, even when the page is shown
            // repeatedly.
            Appearing += ItemLookupPage_Appearing;

            Disappearing += TransfersToBinPage_Disappearing;

            // Currently focused entry, for keyboard visibility toggle button
            this.searchEntry.Focused += ExtendedEntry_Focused;
            // Both entries record focus, so the toolbar toggle acts on whichever one the user used
            // last.
            this.binEntry.Focused += ExtendedEntry_Focused;

            // Setup the shared buttons from the background grid
            SearchButton.Title = "Transfer All";
            SearchButton.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            SearchButton.FontSize = "18";
            // Escaped character drawn with the icon font set above.
            SearchButton.Value = "\uF5FD";
            SearchButton.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => await TransferAllAsync(SearchButton))
            });

            ChangeBinButton.Title = "Change Bin";
            ChangeBinButton.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            ChangeBinButton.FontSize = "18";
            ChangeBinButton.Value = "\uF04A";
            ChangeBinButton.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => await ChangeBinAsync(ChangeBinButton))
            });      

        }

        private void ItemLookupPage_Appearing(object sender, EventArgs e)
        {
            // Every += here has a matching -= in the Disappearing handler; adding an event here
            // without removing it there would stack duplicate handlers and show repeated alerts.
            vm.DeletingTransfer += Vm_DeletingTransfer;
            vm.DeletingTransferFailed += Vm_DeletingTransferFailed;
            vm.DataRefreshed += Vm_DataRefreshed;
            vm.ErrorGettingBin += Vm_ErrorGettingBin;
            vm.BinBlocked += Vm_BinBlocked;
            vm.BinNotFound += Vm_BinNotFound;
            vm.ErrorGettingItem += Vm_ErrorGettingItem;
            vm.ItemNotFound += Vm_ItemNotFound;
            vm.ErrorGettingTransferList += Vm_ErrorGettingTransferList;
            vm.TransferSelected += Vm_TransferSelected;
            vm.PostingTransferFailed += Vm_PostingTransferFailed;
        }

        private async void Vm_PostingTransferFailed(Transfer transfer, string errorMessage = null)
        {
            // Vibration runs on a thread-pool task that isn't awaited, so the alert appears
            // without waiting for it.
            var t = Task.Run(() => Vibration.Vibrate());

            await DisplayAlert("ERROR", errorMessage ?? "Unknown error", "OK");
        }

        private async void Vm_TransferSelected(Transfer transfer, string errorMessage = null)
        {
            // Check for same bin-to-bin
            if ((transfer.FromLocation == vm.Bin.LocationCode) && (transfer.FromBin == vm.Bin.Code))
            {
                // Rejected when the transfer's source location and bin both equal the current
                // target bin; no quantity is asked for.
                await DisplayAlert("INVALID", "Cannot transfer to/from the same bin", "OK");
                FocusTextBox();
                return;
            }

            // Built once, before the prompt, from the uppercased username and the current time
            // formatted to hundredths of a second, so it records when the transfer was selected
            // rather than when the quantity was confirmed.
            string reason = string.Format("WAREHOUSE_TRANSFER_{0}_{1:yyyyMMddHHmmssff}", transfer.Username.ToUpper(), DateTime.Now);

            bool inputValid = false;
            decimal quantityValid = default;

            // Re-prompts until the quantity is above zero and no more than RemainingQuantity. With
            // 5 remaining: "7" re-prompts, "abc" fails TryParse, leaves 0 and re-prompts, and "3"
            // is accepted.
            while (inputValid == false)
            {
                string temp = await DisplayPromptAsync("HOW MANY " + transfer.ItemNo + "?", "Enter quantity you are putting in " + vm.Bin.Code + " (max of " + transfer.RemainingQuantityString + ")", "OK", "CANCEL", null, -1, Keyboard.Numeric, "");

                // DisplayPromptAsync returns null when CANCEL is pressed, which ends the whole
                // operation.
                if (temp == null)
                {
                    await DisplayAlert("USER CANCELED OPERATION", temp, "OK");
                    FocusTextBox();
                    return;
                }

                if (temp == "")
                {
                    // An empty answer becomes 0, which fails the positive check below and
                    // re-prompts.
                    temp = "0";
                }

                decimal.TryParse(temp, out quantityValid);
                // Be sure qty is valid
                if (quantityValid > 0 && (quantityValid <= transfer.RemainingQuantity))
                {
                    inputValid = true;
                }

            }

            if (quantityValid == 0)
            {
                return;
            }

            // The current bin's location and code are passed as the destination of the transfer.
            await vm.MakeTransfer(transfer, quantityValid, vm.Bin.LocationCode, vm.Bin.Code, reason);
        }

        private async void Vm_ErrorGettingTransferList()
        {
            await DisplayAlert("ERROR", "Error getting transfer list", "OK");
            FocusTextBox();
        }

        private async void Vm_ItemNotFound(string crossRef)
        {
            await DisplayAlert("ITEM NOT FOUND", crossRef + " was not found", "OK");
            FocusTextBox();
        }

        private async void Vm_ErrorGettingItem()
        {
            await DisplayAlert("ERROR", "Error getting item from Navision", "OK");
            FocusTextBox();
        }

        private void TransfersToBinPage_Disappearing(object sender, EventArgs e)
        {
            vm.DeletingTransfer -= Vm_DeletingTransfer;
            vm.DeletingTransferFailed -= Vm_DeletingTransferFailed;
            vm.DataRefreshed -= Vm_DataRefreshed;
            vm.ErrorGettingBin -= Vm_ErrorGettingBin;
            vm.BinBlocked -= Vm_BinBlocked;
            vm.BinNotFound -= Vm_BinNotFound;
            vm.ErrorGettingItem -= Vm_ErrorGettingItem;
            vm.ItemNotFound -= Vm_ItemNotFound;
            vm.ErrorGettingTransferList -= Vm_ErrorGettingTransferList;
            vm.TransferSelected -= Vm_TransferSelected;
            vm.PostingTransferFailed -= Vm_PostingTransferFailed;
        }

        private async void Vm_BinNotFound(string binCode)
        {
            await DisplayAlert("BIN NOT FOUND", binCode + " was not found", "OK");
            FocusTextBox();
        }

        private async void Vm_BinBlocked(string binCode)
        {
            await DisplayAlert("BIN BLOCKED", binCode + " is blocked", "OK");
            FocusTextBox();
        }

        private async void Vm_ErrorGettingBin()
        {
            await DisplayAlert("ERROR", "Error getting bin from Navision", "OK");
            FocusTextBox();
        }

        /// <summary>
        /// After a refresh, focus returns to whichever entry the bin state calls for.
        /// </summary>
        private void Vm_DataRefreshed()
        {
            FocusTextBox();
        }

        private async void Vm_DeletingTransferFailed(Transfer transfer, string errorMessage = null)
        {
            await DisplayAlert("ERROR", "Failed to delete " + transfer.ItemNo + " from the transfer list!", "OK");
            FocusTextBox();
        }

        private async void Vm_DeletingTransfer(Transfer transfer, string errorMessage = null)
        {
            // Only YES calls DeleteConfirmed; focus is restored either way.
            bool result = await DisplayAlert("DELETING", "Are you sure you want to remove " + transfer.ItemNo + " from the transfer list?", "YES", "NO");

            if (result == true)
            {
                await vm.DeleteConfirmed(transfer);
            }

            FocusTextBox();

        }

        private async Task TransferAllAsync(View contentView)
        {
            await Helper.VibrateButtonClick(contentView);

            // With nothing in the list, no confirmation is shown; focus is just restored.
            if (vm.Transfers == null || vm.Transfers.Count == 0)
            {
                FocusTextBox();
                return;
            }

            bool result = await DisplayAlert("TRANSFER ALL?", "Are you sure you want to transfer all items in list to " + vm.Bin.Code + "?", "YES", "NO");

            if (result == false)
            {
                FocusTextBox();
                return;
            }

            await vm.TransferAll();
        }


        private async Task ChangeBinAsync(View contentView)
        {
            await Helper.VibrateButtonClick(contentView);
            // Unassign the bin to reset the screen to scanning the bin
            vm.Bin = null;
            FocusTextBox();
        }

        private async void Entry_Completed(object sender, EventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("Search");
            // Trimmed before the length check, so a whitespace-only entry counts as empty and no
            // search runs.
            vm.SearchText = vm.SearchText.Trim();

            if (vm.SearchText.Length == 0)
            {
                FocusTextBox();
                return;
            }

            await vm.SearchItem();
        }

        private void FocusTextBox()
        {
            // The two checks are independent; if both are true, the search entry is focused second
            // and keeps focus.
            if (vm.BinNull)
                binEntry.Focus();
            if (vm.BinValidated)
                searchEntry.Focus();
        }

        /// <summary>
        /// Scans a code for the item search; a null scan result leaves SearchText unchanged, and
        /// any exception from the scan or search clears it.
        /// </summary>
        private async void Button_Clicked_2(object sender, EventArgs e)
        {
            try
            {
                await Helper.VibrateButtonClick(sender);

                string result = await DependencyService.Get<IQrScanningService>().ScanAsync();

                if (result == null)
                    return;

                vm.SearchText = result;

                await vm.SearchItem();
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

        private void KeyboardToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Does nothing until an entry has been focused; after that it flips the keyboard
            // according to the service's visibility flag.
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

        private async void RefreshToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Reloads through the view model's Search with a null argument.
            await vm.Search(null);
        }

        /// <summary>
        /// Same flow as the item scan, but fills BinText and runs the bin lookup, clearing BinText
        /// on any exception.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Helper.VibrateButtonClick(sender);

                string result = await DependencyService.Get<IQrScanningService>().ScanAsync();

                if (result == null)
                    return;

                vm.BinText = result;

                await vm.SearchBin();
            }
            catch (Exception)
            {
                vm.BinText = "";
            }
        }

        private async void binEntry_Completed(object sender, EventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("Search");
            vm.BinText = vm.BinText.Trim();

            // Unlike the item entry, empty bin text returns without calling FocusTextBox.
            if (vm.BinText.Length == 0)
                return;

            await vm.SearchBin();
        }
    }
}
