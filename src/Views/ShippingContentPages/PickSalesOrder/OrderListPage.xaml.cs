/*
 * Shows a searchable list of sales orders and opens an OrderLineListPage for an order when the
 * view model raises OrderSelected. Each time the page appears, and on refresh, it reloads orders
 * through vm.Search and returns focus to the search entry; if loading throws, it shows an alert
 * and pops itself. Typing or scanning an order number sets vm.SelectedOrder to the order whose No_
 * matches exactly.
 */
using System;
using System.Linq;
using WelteNor.Interfaces;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.ViewModels.ShippingContentPages.PickSalesOrder;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views.ShippingContentPages.PickSalesOrder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderListPage : ContentPage
    {
        public delegate void Event();
        public delegate void BoolEvent(bool value);
        public event Event ShowReplacementsTabPage;
        public event Event HideReplacementsTabPage;
        public event Event GoToReplacementTagPage;
        public event BoolEvent ShowingBulkTasksChanged;
        private OrderListViewModel vm;
        private readonly App app = (App)Application.Current;
        private ISoftwareKeyboardService _softwarekeyboardservice;
        /// <summary>
        /// Last ExtendedEntry that raised Focused; it stays null until the search entry first gains
        /// focus, so the keyboard button does nothing before then.
        /// </summary>
        private ExtendedEntry _currententry;
        public OrderListPage()
        {
            InitializeComponent();
            _softwarekeyboardservice = app.Softwarekeyboardservice;
            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";
            vm = new OrderListViewModel();
            BindingContext = vm;
            vm.OrderSelected += Vm_OrderSelected;
            Appearing += ItemListPage_Appearing;
            searchEntry.Focused += SearchEntry_Focused;
        }
        private void FocusTextBox()
        {
            searchEntry.Focus();
        }
        private void SearchEntry_Focused(object sender, FocusEventArgs e)
        {
            _currententry = sender as ExtendedEntry;
        }
        private void KeyboardToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (_currententry != null)
            {
                // Toggles by the service's reported keyboard state, not by any state kept on this
                // page.
                if (_softwarekeyboardservice.IsKeyboardVisible)
                    _currententry.HideKeyboard();
                else
                    _currententry.ShowKeyboard();
            }
        }

        private async void ItemListPage_Appearing(object sender, EventArgs e)
        {
            try
            {
                // Focus is set before the awaited search and again after it, so the entry has
                // focus while the list loads and once results arrive.
                FocusTextBox();
                await vm.Search();
                FocusTextBox();
            }
            catch (Exception)
            {
                await DisplayAlert("ERROR", "Could not load order list", "OK");
                // On a load failure the page removes itself after the alert is dismissed,
                // returning to the previous page.
                await Navigation.PopAsync();
            }
        }

        private async void Vm_OrderSelected(Sales_Header order)
        {
            OrderLineListPage orderLineListPage = new OrderLineListPage(new OrderLineListViewModel(order));
            await Navigation.PushAsync(orderLineListPage);
            // Runs only after the push completes; clearing the selection lets the same order be
            // chosen again later.
            vm.SelectedOrder = null;
        }

        private async void RefreshToolbarItem_Clicked(object sender, EventArgs e)
        {
            try
            {
                await vm.Search();
                FocusTextBox();
            }
            catch (Exception)
            {
                await DisplayAlert("ERROR", "Could not load order list", "OK");
                await Navigation.PopAsync();
            }
        }

        private async void CameraButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Helper.VibrateButtonClick(sender);
                var result = await DependencyService.Get<IQrScanningService>().ScanAsync();
                // An empty scan result leaves the handler before the entry is cleared.
                if (result == "")
                    return;
                // The match is exact and case-sensitive; with duplicate numbers the first order
                // wins, and with none the selection is unchanged but the entry is still cleared.
                var matches = vm.Orders.Where(t => t.No_ == result);
                if(matches.Count() > 0) 
                    vm.SelectedOrder = matches.First();
                searchEntry.Text = "";
                FocusTextBox();
            }
            catch(Exception)
            {
            }                     
        }

        private void searchEntry_Completed(object sender, EventArgs e)
        {
            try
            {
                var result = searchEntry.Text;
                if (result == "")
                    return;
                // Same matching as the camera scan; any exception here, as there, is swallowed
                // silently.
                var matches = vm.Orders.Where(t => t.No_ == result);
                if (matches.Count() > 0)
                    vm.SelectedOrder = matches.First();
                searchEntry.Text = "";
                FocusTextBox();
            }
            catch (Exception)
            {
            }
        }
    }
}
