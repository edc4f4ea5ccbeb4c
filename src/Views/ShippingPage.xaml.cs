/*
 * Builds a menu page with two tappable tiles whose title, icon font, size and glyph are all set in
 * code. Tapping a tile awaits a vibrate-feedback helper on that tile and then pushes the matching
 * page onto the navigation stack. Each time the page is sized, the grid's height is recalculated
 * so every row is as tall as the pick tile is wide.
 */
using System;
using System.Threading.Tasks;
using WelteNor.Views.ShippingContentPages.PickSalesOrder;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShippingPage : ContentPage
    {
        public ShippingPage()
        {
            InitializeComponent();

            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";
            PickProdOrder.Title = "Pick Sales Order";
            PickProdOrder.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            PickProdOrder.FontSize = "60";
            PickProdOrder.Value = "\uF46D";
            // The async lambda awaits the handler, so the feedback helper runs to completion
            // before the navigation push starts.
            PickProdOrder.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => await PickProductionOrderAsync(PickProdOrder))
            });

            ItemLookup.Title = "Item Lookup";
            ItemLookup.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            ItemLookup.FontSize = "60";
            ItemLookup.Value = "\uF1E5";
            ItemLookup.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => await ItemLookupAsync(ItemLookup))
            });
        }

        async Task PickProductionOrderAsync(ContentView contentView)
        {
            await Helper.VibrateButtonClick(contentView);
            // PushAsync keeps this page on the stack, so going back returns to the menu.
            await Navigation.PushAsync(new OrderListPage());
        }

        async Task ItemLookupAsync(ContentView contentView)
        {
            await Helper.VibrateButtonClick(contentView);
            await Navigation.PushAsync(new WelteNor.Views.SharedPages.Items.ItemLookupPage());
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            var columnCount = mainGrid.ColumnDefinitions.Count;
            var rowCount = mainGrid.RowDefinitions.Count;

            // Sizing is skipped while the grid has no rows or columns defined.
            if (columnCount > 0 && rowCount > 0)
            {
                // Each row gets a height equal to the tile's width, plus spacing between rows. For
                // example, width 150, spacing 10 and 2 rows give (160 × 2) − 10 = 310.
                mainGrid.HeightRequest = ((PickProdOrder.Width + mainGrid.RowSpacing) * rowCount) - mainGrid.RowSpacing;
            }
        }
    }
}
