/*
 * Lets a user find an item by typed or scanned text and then open views tied to the found item.
 * The page's view model runs the search and raises events: no result shows an alert, several
 * results open a list page whose pick is written back into the view model's Item, and a selected
 * item returns focus to the search box. Four icon tiles act on the current Item: an inventory
 * list, a where-used list, a BOM component list, and pallet tag printing. A toolbar item toggles
 * the software keyboard for the entry that last had focus.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.Interfaces;
using WelteNor.ViewModels.SharedPages.Items;
using System.Threading.Tasks;

namespace WelteNor.Views.SharedPages.Items
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemLookupPage : ContentPage
    {
        #region Variables
        /// <summary>
        /// The one view model behind the bindings and every handler below; child pages report their
        /// picks back into it.
        /// </summary>
        readonly ViewModels.SharedPages.Items.ItemLookupViewModel vm = new ViewModels.SharedPages.Items.ItemLookupViewModel();
        readonly App App = (App)Application.Current;
        private ISoftwareKeyboardService _softwarekeyboardservice;
        /// <summary>
        /// Set only by the Focused handler wired to searchEntry, so it stays null until the search
        /// box first gets focus.
        /// </summary>
        private ExtendedEntry _currententry;
        #endregion

        #region Constructors
        public ItemLookupPage()
        {
            InitializeComponent();

            _softwarekeyboardservice = App.Softwarekeyboardservice;

            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";

            BindingContext = vm;
            vm.NoResults += Vm_NoResults;
            vm.MultipleResults += Vm_MultipleResults;
            vm.ItemSelected += Vm_ItemSelected;

            Appearing += ItemLookupPage_Appearing;

            searchEntry.Focused += ExtendedEntry_Focused;

            //InventoryButton

            InventoryButton.Title = "Inventory";
            InventoryButton.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            InventoryButton.FontSize = "18";
            InventoryButton.Value = "\uf494";
            // The tiles are views rather than buttons, so taps arrive through a gesture recognizer
            // whose command awaits the async handler; the other three tiles are wired the same
            // way.
            InventoryButton.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () => await InventoryAsync(InventoryButton))
            });

            //WhereUsedButton

            WhereUsedButton.Title = "Where Used";
            WhereUsedButton.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            WhereUsedButton.FontSize = "18";
            WhereUsedButton.Value = "\uf059";
            WhereUsedButton.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () => await WhereUsedAsync(WhereUsedButton))
            });

            //BomButton

            BomButton.Title = "BOM";
            BomButton.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            BomButton.FontSize = "18";
            BomButton.Value = "\uf6ff";
            BomButton.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () => await BomComponentsAsync(BomButton))
            });

            //PalletTagButton

            PalletTagButton.Title = "Pallet Tag";
            PalletTagButton.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            PalletTagButton.FontSize = "18";
            PalletTagButton.Value = "\uf1ea";
            PalletTagButton.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () => await PalletTagAsync(PalletTagButton))
            });
        }

        private void Vm_ItemSelected()
        {
            FocusTextBox();
        }

        /// <summary>
        /// The found items seed a new list view model, and the user's pick comes back through
        /// _vm_ItemSelected.
        /// </summary>
        private async void Vm_MultipleResults(List<Item> Items)
        {
            ItemListViewModel vm = new ItemListViewModel(Items);

            vm.ItemSelected += _vm_ItemSelected;

            await Navigation.PushAsync(new ItemListPage(vm));
        }

        /// <summary>
        /// Shared by the multiple-results list and the where-used list: the picked item becomes the
        /// page's current item.
        /// </summary>
        private void _vm_ItemSelected(Item Item)
        {
            vm.Item = Item;
        }

        private async void Vm_NoResults()
        {
            // The alert is posted to the main thread, so the event may be raised from any thread;
            // focus returns to the search box only after the alert is dismissed.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await DisplayAlert("NO RESULTS", "Item not found", "OK");
                FocusTextBox();
            });
        }
        private async Task InventoryAsync(ContentView contentView)
        {
            await Helper.VibrateButtonClick(contentView);

            // Reads vm.Item as it is at tap time; nothing here checks that a search has found an
            // item.
            ItemInventoryListViewModel vmInventory = new ItemInventoryListViewModel(vm.Item);
            await Navigation.PushAsync(new ItemInventoryListPage(vmInventory));
        }
        private async Task PalletTagAsync(ContentView contentView)
        {
            await Helper.VibrateButtonClick(contentView);

            try
            {
                var printers = await vm.GetPalletTagsPrintersNames();
                var response = await DisplayActionSheet("CHOOSE PRINTER", "CANCEL", null, printers.ToArray());
                // A null response from dismissing the sheet and the CANCEL button both skip
                // printing; any other response is the chosen printer name.
                if (response != null && response != "CANCEL")
                {
                    await vm.PrintPalletTag(response, vm.Item.No);
                    await DisplayAlert("PRINTED", "The pallet tag has been printed", "OK");
                }
            }
            catch (Exception ex)
            {
                // Failures while fetching printer names or while printing both end here, with the
                // exception message added to the alert.
                await DisplayAlert("ERROR", "Error printing pallet tag. " + ex.Message, "OK");
            }
        }
        private async Task WhereUsedAsync(ContentView contentView)
        {
            await Helper.VibrateButtonClick(contentView);

            // This local vm hides the field, so the page's view model is reached through this.vm;
            // the list is built from the current item's number.
            ItemListViewModel vm = new ItemListViewModel(this.vm.Item.No);

            vm.ItemSelected += _vm_ItemSelected;

            await Navigation.PushAsync(new ItemListPage(vm));
        }
        private async Task BomComponentsAsync(ContentView contentView)
        {
            await Helper.VibrateButtonClick(contentView);

            ViewModels.SharedPages.BomComponents.BomComponentListViewModel vm = new ViewModels.SharedPages.BomComponents.BomComponentListViewModel(this.vm.Item.No);

            vm.ItemSelected += _vm_ItemSelected1;

            await Navigation.PushAsync(new Views.SharedPages.BomComponents.BomComponentsListPage(vm));
        }

        private void _vm_ItemSelected1(BOM_Component Component)
        {
            // Picking a component starts a new lookup by its number, so this page moves on to that
            // component; the returned task is not awaited.
            vm.SearchText = Component.No_;
            vm.Search();
        }

        private void ItemLookupPage_Appearing(object sender, EventArgs e)
        {
            FocusTextBox();
        }

        private async void Entry_Completed(object sender, EventArgs e)
        {
            // Empty text returns without searching, so pressing Enter on a blank box does nothing.
            if (vm.SearchText.Length == 0) return;
            
            await vm.Search();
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

                string result = await DependencyService.Get<Interfaces.IQrScanningService>().ScanAsync();
                    
                // An empty result counts as no scan and leaves the current search untouched.
                if (result == "") return;

                vm.SearchText = result;
                await vm.Search();
            }
            catch (Exception)
            {
                // A failure in the scanner or in the search is not shown to the user; the search
                // text is just cleared.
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
                // Toggles, based on whether the keyboard is visible now: hide it if shown, show it
                // if hidden.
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
        #endregion
    }
}
