/*
 * Displays one item's inventory: the given view model becomes the binding context, and each time
 * the page appears its search runs; if the search throws, an alert is shown and the page is
 * popped.
 */
using System;
using WelteNor.ViewModels.SharedPages.Items;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views.SharedPages.Items
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemInventoryListPage : ContentPage
    {
        ItemInventoryListViewModel vm;

        public ItemInventoryListPage( ItemInventoryListViewModel _vm)
        {
            InitializeComponent();

            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";
            vm = _vm;
            // Requires vm.Item to be set before construction.
            Title = "Inventory - " + vm.Item.No;
            this.BindingContext = vm;
            this.Appearing += ItemInventoryListPage_Appearing;
        }

        private async void ItemInventoryListPage_Appearing(object sender, EventArgs e)
        {
            try
            {
                // Runs on every appearance, so results reload when returning to this page.
                await vm.Search();
            }
            catch (Exception)
            {
                await DisplayAlert("ERROR", "Could not load inventory", "OK");
                Navigation.PopAsync();
            }
        }
    }
}
