/*
 * Lets the user pick bin contents and turn them into transfers through a view model shared with
 * the XAML bindings. A bin code typed into the search entry, a scanned code, or one of the two
 * fixed-bin buttons each opens a BinContentsListPage for that bin at Location, with
 * _vm_ItemSelected attached to its ItemSelected event. When items come back, a single part gets a
 * quantity prompt, several parts are transferred in full, and vm.Search then refreshes the list.
 * Handlers for the view model's own events are attached on Appearing and detached on Disappearing,
 * so the page reacts to them only while it is on screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelteNor.Interfaces;
using WelteNor.Models.Data.API.AlmeviaARS.Tables;
using WelteNor.Models.Data.API.Navision.SelvaRen.Locations.Bins.Contents;
using WelteNor.ViewModels.SharedPages.BinContents;
using WelteNor.ViewModels.WarehouseContentPages.Transfers;
using WelteNor.Views.SharedPages.BinContents;
using WelteNor.Views.SharedPages.Items;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views.WarehouseContentPages.Transfers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransfersFromBinPage : ContentPage
    {
        TransfersFromBinViewModel vm;

        ISoftwareKeyboardService _softwarekeyboardservice;

        /// <summary>
        /// Last ExtendedEntry that received focus, set by ExtendedEntry_Focused; the keyboard
        /// toolbar item acts on it, and it stays null until an entry has been focused.
        /// </summary>
        ExtendedEntry _currententry;

        readonly App app = (App)Application.Current;

        /// <summary>
        /// Passed as the first argument to every BinContentsListViewModel this page creates, so
        /// every bin lookup is made against this one location.
        /// </summary>
        string Location = "YORK";

        public TransfersFromBinPage(TransfersFromBinViewModel _vm)
        {
            // The binding context is set before InitializeComponent so the elements built from the
            // XAML inherit vm as their context.
            vm = _vm;
            this.BindingContext = vm;

            InitializeComponent();

            _softwarekeyboardservice = app.Softwarekeyboardservice;
            this.BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";
            this.Appearing += ItemLookupPage_Appearing;
            this.Disappearing += TransfersFromBinPage_Disappearing;
            searchEntry.Focused += ExtendedEntry_Focused;

            // These buttons are ContentViews, so taps are wired through a TapGestureRecognizer;
            // Value is a glyph drawn with the Font Awesome solid font named in FontFamily.
            SearchButton.Title = "Find Item";
            SearchButton.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            SearchButton.FontSize = "18";
            SearchButton.Value = "\uf002";
            SearchButton.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await FindItemAsync(SearchButton);

                })
            });

            ReceivingButton.Title = "RECEIVING";
            ReceivingButton.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            ReceivingButton.FontSize = "18";
            ReceivingButton.Value = "\uf4de";
            ReceivingButton.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await ReceivingAsync(ReceivingButton);

                })
            });

            // Shares the receiving button's glyph and differs only in title and the bin code it
            // opens.
            FgassmstgButton.Title = "FGASSMSTG";
            FgassmstgButton.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            FgassmstgButton.FontSize = "18";
            FgassmstgButton.Value = "\uf4de";
            FgassmstgButton.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await FgassmstgAsync(FgassmstgButton);

                })
            });
        }

        /// <summary>
        /// Mirrors the subscriptions made on Appearing; without this pairing, every return to the
        /// page would add another set of handlers, and each alert or confirmation would appear once
        /// per subscription.
        /// </summary>
        private void TransfersFromBinPage_Disappearing( object sender, EventArgs e )
        {
            vm.DeletingTransfer -= Vm_DeletingTransfer;
            vm.DeletingTransferFailed -= Vm_DeletingTransferFailed;
            vm.DataRefreshed -= Vm_DataRefreshed;
            vm.CreatingTransferFailed -= Vm_CreatingTransferFailed;
        }

        /// <summary>
        /// After the view model reloads its data, focus goes back to the search entry so the next
        /// bin code can be typed or scanned straight in.
        /// </summary>
        private void Vm_DataRefreshed()
        {
            FocusTextBox();
        }

        private async void Vm_DeletingTransferFailed( Transfer transfer )
        {
            await DisplayAlert("ERROR", "Failed to delete " + transfer.ItemNo + " from the transfer list!", "OK");
        }

        /// <summary>
        /// Deletion is two-step: the view model raises this event, and DeleteConfirmed is only
        /// called if the user answers YES; NO leaves the transfer untouched.
        /// </summary>
        private async void Vm_DeletingTransfer( Transfer transfer )
        {
            bool answer = await DisplayAlert("DELETING", "Are you sure you want to remove " + transfer.ItemNo + " from the transfer list?", "YES", "NO");

            if (answer == true)
            {
                await vm.DeleteConfirmed(transfer);
            }
        }

        private async Task FindItemAsync( ContentView contentView )
        {
            await Helper.VibrateButtonClick(contentView);
            await Navigation.PushAsync(new ItemLookupPage());
        }

        /// <summary>
        /// Opens the RECEIVING bin directly; selections made on the pushed page come back through
        /// _vm_ItemSelected, just as they do for a typed bin.
        /// </summary>
        private async Task ReceivingAsync( ContentView contentView )
        {
            await Helper.VibrateButtonClick(contentView);

            var bincontentslistviewmodel = new BinContentsListViewModel(Location, "RECEIVING");
            bincontentslistviewmodel.ItemSelected += _vm_ItemSelected;
            await Navigation.PushAsync(new BinContentsListPage(bincontentslistviewmodel));
        }

        private async Task FgassmstgAsync( ContentView contentView )
        {
            await Helper.VibrateButtonClick(contentView);

            var bincontentslistviewmodel = new BinContentsListViewModel(Location, "FGASSMSTG");
            bincontentslistviewmodel.ItemSelected += _vm_ItemSelected;
            await Navigation.PushAsync(new BinContentsListPage(bincontentslistviewmodel));
        }

        private void ItemLookupPage_Appearing(object sender, EventArgs e)
        {
            vm.DeletingTransfer += Vm_DeletingTransfer;
            vm.DeletingTransferFailed += Vm_DeletingTransferFailed;
            vm.DataRefreshed += Vm_DataRefreshed;
            vm.CreatingTransferFailed += Vm_CreatingTransferFailed;
        }

        private async void Vm_CreatingTransferFailed( Transfer transfer )
        {
            await DisplayAlert("ERROR CREATING TRANSFER", "Failed to create transfer for " + transfer.ItemNo, "OK");
        }

        /// <summary>
        /// The search text is trimmed, ignored if blank, and upper-cased, so " r-01 " opens bin
        /// "R-01"; SearchText is cleared before navigating so the entry is empty when the user
        /// returns.
        /// </summary>
        private async void Entry_Completed(object sender, EventArgs e)
        {
            vm.SearchText = vm.SearchText.Trim();

            if (vm.SearchText.Length == 0)
            {
                return;
            }

            string searchBin = vm.SearchText.ToUpper();

            vm.SearchText = "";

            var bincontentslistviewmodel = new BinContentsListViewModel(Location, searchBin);
            bincontentslistviewmodel.ItemSelected += _vm_ItemSelected;
            await Navigation.PushAsync(new BinContentsListPage(bincontentslistviewmodel));
        }

        /// <summary>
        /// A list with one part gets a quantity prompt, a list with several parts is transferred in
        /// full, and an empty list does nothing.
        /// </summary>
        private async void _vm_ItemSelected(List<QtyPart> QtyParts)
        {
            if (QtyParts.Count == 1)
            {
                QtyPart QtyPart = QtyParts.First();

                bool inputValid = false;
                decimal QtyToTake = 0;

                // The prompt repeats until the answer parses to a value above zero and no more
                // than the part's quantity. With a quantity of 5, "7" and "abc" (parsed as 0) both
                // re-prompt, an empty answer becomes "0" and re-prompts, and "3" is accepted.
                while (inputValid == false)
                {
                    // ask what user wants to transfer
                    string QtyToTakeAnswer = await DisplayPromptAsync("HOW MANY " + QtyPart.ItemNo + "?", "Enter quantity you are taking (max of " + QtyPart.QuantityString + ")", "OK", "CANCEL", null, -1, Keyboard.Numeric, "");

                    // if user hits cancel, then bail out
                    if (QtyToTakeAnswer == null)
                    {
                        // CANCEL makes the prompt return null, so this alert is shown and the
                        // method returns without creating a transfer.
                        await DisplayAlert("USER CANCELED OPERATION", QtyToTakeAnswer, "OK");
                        return;
                    }

                    if (QtyToTakeAnswer == "")
                    {
                        QtyToTakeAnswer = "0";
                    }

                    if (!decimal.TryParse(QtyToTakeAnswer, out QtyToTake))
                    {
                        QtyToTake = 0;
                    }

                    if ((QtyToTake > 0) && (QtyToTake <= QtyPart.Quantity))
                    {
                        inputValid = true;
                    }
                }

                // if 0 then they meant ot bail out
                if (QtyToTake == 0)
                {
                    return;
                }

                // The transfer is created first, then Search reloads the page's data so the new
                // transfer shows up.
                await vm.CreateTransfer(QtyPart, QtyToTake);
                await vm.Search();

            }
            else if (QtyParts.Count > 1)
            {
                // for now we'll assume you will take it all

                var ListConsolidated = QtyParts.Where(q => q.Quantity > 0);

                // Only parts with a positive quantity are sent, each for its whole quantity and
                // one after another. For quantities 4, 0 and 2, two transfers of 4 and 2 are
                // created, followed by a single Search.
                foreach (var QtyPart in ListConsolidated)
                {
                    await vm.CreateTransfer(QtyPart, QtyPart.Quantity);
                }

                await vm.Search();
            }
        }

        private void FocusTextBox()
        {
            searchEntry.Focus();
        }

        private async void Button_Clicked_2(object sender, EventArgs e)
        {
            try
            {
                await Helper.VibrateButtonClick(sender);

                // A null scan result stops here; otherwise the upper-cased code is used as the
                // bin. Unlike typed input, it is not trimmed and stays in SearchText after
                // navigating.
                string scanResult = await DependencyService.Get<IQrScanningService>().ScanAsync();

                if (scanResult == null)
                {
                    return;
                }

                vm.SearchText = scanResult;

                if (vm.SearchText.Length == 0)
                {
                    return;
                }
                vm.SearchText = vm.SearchText.ToUpper();

                var bincontentslistviewmodel = new BinContentsListViewModel(Location, vm.SearchText);
                bincontentslistviewmodel.ItemSelected += _vm_ItemSelected;

                await Navigation.PushAsync(new BinContentsListPage(bincontentslistviewmodel));
            }
            catch (Exception)
            {
                // If the scan or the navigation throws, SearchText is cleared and no message is
                // shown.
                vm.SearchText = "";
            }
        }

        private void ExtendedEntry_Focused(object sender, FocusEventArgs e)
        {
            _currententry = sender as ExtendedEntry;
        }

        private void KeyboardToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (_currententry != null)
            {
                // Whether to show or hide the keyboard is decided by the keyboard service's
                // visibility flag, not by the entry's own state.
                if (_softwarekeyboardservice.IsKeyboardVisible == true)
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
            // Reloads the page's data on demand through the same Search call used after creating
            // transfers.
            await vm.Search();
        }
    }
}
