/*
 * Runs the screen for unpicking a sales order line's overpicked quantity. The shared view model is
 * the binding context and holds the bin and search text. Finishing the bin entry, or a non-empty
 * scan, leads into UnPickItem. UnPickItem prompts for a quantity and asks the view model to unpick
 * it, then either shows the returned error or pops the page. FocusTextBox runs when the page
 * appears, after a cancel and after an error, to reset fields according to the view model's flags.
 * The inventory button opens the inventory list for the line's item.
 */
using System;
using System.Threading.Tasks;
using WelteNor.Interfaces;
using WelteNor.ViewModels.ShippingContentPages.PickSalesOrder;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelteNor.ViewModels.SharedPages.Items;
using WelteNor.Views.SharedPages.Items;

namespace WelteNor.Views.ShippingContentPages.PickSalesOrder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnPickItemPage : ContentPage
    {
        private readonly App app = (App)App.Current;
        private PickItemViewModel vm;
        private ISoftwareKeyboardService _softwarekeyboardservice;
        /// <summary>
        /// Holds the last ExtendedEntry that raised Focused so the toolbar button can toggle its
        /// keyboard; while null, the toolbar click does nothing.
        /// </summary>
        private ExtendedEntry _currententry;
        public UnPickItemPage(PickItemViewModel _vm)
        {
            InitializeComponent();
            _softwarekeyboardservice = app.Softwarekeyboardservice;
            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";
            vm = _vm;
            BindingContext = vm;
            Appearing += ItemLookupPage_Appearing;

            InventoryButton.Title = "Inventory";
            InventoryButton.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            InventoryButton.FontSize = "18";
            InventoryButton.Value = "\uf494";
            InventoryButton.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    await InventoryAsync(InventoryButton);
                })
            });
        }
        private async Task InventoryAsync(ContentView contentView)
        {
            await Helper.VibrateButtonClick(contentView);
            var inventoryVm = new ItemInventoryListViewModel(vm.OrderLine.ItemNo);
            await Navigation.PushAsync(new ItemInventoryListPage(inventoryVm));
        }
        private void ItemLookupPage_Appearing(object sender, EventArgs e)
        {
            FocusTextBox();
        }
        private async Task UnPickItem()
        {
            bool inputValid = false;
            decimal qtyPicked = 0;
            while (!inputValid)
            {
                // The limit is re-read on each pass. Any answer that fails to parse or lies
                // outside greater-than-zero up to max prompts again. For example, with max 2.5,
                // entering 3 or 0 loops. A blank answer becomes "0" and also loops. Only CANCEL,
                // which yields null, leaves without a valid quantity.
                decimal max = vm.OrderLine.QuantityOverpicked;
                string answer = await DisplayPromptAsync("HOW MANY?", "Enter quantity you are unpicking (max of " + max.ToString("0.##") + ")", "OK", "CANCEL", null, -1, Keyboard.Numeric, "");
                if(answer == null)
                {
                    await DisplayAlert("USER CANCELED OPERATION", "", "OK");
                    FocusTextBox();
                    return;
                }
                else if (answer == "")
                {
                    answer = "0";
                }
                if (!decimal.TryParse(answer, out qtyPicked))
                {
                    continue;
                }
                if(qtyPicked > 0 && qtyPicked <= max)
                {
                    inputValid = true;
                }
            }
            if (qtyPicked == 0) { return; }
            string response = await vm.UnPickItem(qtyPicked);
            // An empty response string means the unpick succeeded and the page closes. Any text is
            // shown as the error and the page stays open for another try.
            if (response.Length > 0)
            {
                await DisplayAlert("ERROR", response, "OK");
                FocusTextBox();
            }
            else
            {
                await Navigation.PopAsync();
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
                // Whether to show or hide depends on the keyboard service's current visibility,
                // not on the entry itself.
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
        private async void binEntry_Completed(object sender, EventArgs e)
        {
            // Surrounding whitespace is removed from the typed bin before the unpick runs.
            vm.BinText = vm.BinText.Trim();
            await UnPickItem();
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Helper.VibrateButtonClick(sender);
                var scanner = DependencyService.Get<IQrScanningService>();
                var source = await scanner.ScanAsync();
                // An empty scan result leaves the bin text unchanged and skips the quantity
                // prompt.
                if (source == "") { return; }
                vm.BinText = source;
                await UnPickItem();
            }
            catch (Exception)
            {
                // Any exception from vibration, scanning or the unpick is swallowed; its only
                // effect is clearing the bin text.
                vm.BinText = "";
            }
        }
        private void FocusTextBox()
        {
            // The two checks are independent. When both flags are true, the bin is cleared and
            // focused and the search text is cleared as well.
            if (vm.BinNull == true)
            {
                vm.BinText = "";
                binEntry.Focus();
                
            }
            if(vm.BinValidated == true)
            {
                vm.SearchText = "";
            }
        }
    }
}
