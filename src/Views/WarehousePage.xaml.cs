/*
 * Builds a menu page of four tiles that lead to warehouse tasks. The constructor gives each tile
 * its title, icon font, size and glyph, and attaches a tap command. Each command awaits
 * Helper.VibrateButtonClick on the tapped tile and then pushes a new page onto the navigation
 * stack. OnSizeAllocated sets the grid's height from the first tile's width so that each row is as
 * tall as a tile is wide.
 */
using System;
using System.Threading.Tasks;
using WelteNor.Views.SharedPages.Items;
using WelteNor.Views.WarehouseContentPages.NotInBin;
using WelteNor.Views.WarehouseContentPages.PullBulk;
using WelteNor.Views.WarehouseContentPages.Transfers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WarehousePage : ContentPage
    {
        public WarehousePage()
        {
            InitializeComponent();

            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";

            ItemLookup.Title = "Item Lookup";
            // The font string takes the form "file#family", so the glyph in Value is drawn from
            // that icon font.
            ItemLookup.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            ItemLookup.FontSize = "60";
            ItemLookup.Value = "\uf1e5";
            // The async lambda is awaited inside the command, so the tile's own handler runs the
            // feedback before it navigates.
            ItemLookup.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () => await ItemLookupAsync(ItemLookup))
            });

            Transfers.Title = "Transfers";
            Transfers.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            Transfers.FontSize = "60";
            Transfers.Value = "\uf362";
            Transfers.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () => await TransfersAsync(Transfers))
            });


            PullBulk.Title = "Pull Bulk";
            PullBulk.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            PullBulk.FontSize = "60";
            PullBulk.Value = "\uf093";
            PullBulk.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () => await PullBulkAsync(PullBulk))
            });


            ItemsNotInBin.Title = "Items Not In Bin";
            ItemsNotInBin.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            ItemsNotInBin.FontSize = "60";
            ItemsNotInBin.Value = "\uf53e";
            ItemsNotInBin.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () => await ItemsNotInBinAsync(ItemsNotInBin))
            });
        }

        private async Task ItemLookupAsync(ContentView contentView)
        {
            await Helper.VibrateButtonClick(contentView);
            // The page is pushed only after the awaited click feedback finishes, and each tap
            // creates a new page instance.
            await Navigation.PushAsync(new ItemLookupPage());
        }

        private async Task TransfersAsync(ContentView contentView)
        {
            await Helper.VibrateButtonClick(contentView);
            await Navigation.PushAsync(new TransfersMainPage());
        }

        private async Task PullBulkAsync(ContentView contentView)
        {
            await Helper.VibrateButtonClick(contentView);
            await Navigation.PushAsync(new TaskListPage());
        }

        private async Task ItemsNotInBinAsync(ContentView contentView)
        {
            await Helper.VibrateButtonClick(contentView);
            await Navigation.PushAsync(new NotInBinListPage());
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            var tileCountInRow = mainGrid.ColumnDefinitions.Count;
            var tileRows = mainGrid.RowDefinitions.Count;

            // Without this check, a grid with no rows would get a height of minus RowSpacing.
            if (tileCountInRow > 0 && tileRows > 0)
            {
                // Each row is given the tile's width as its height, plus spacing between rows but
                // none after the last. For example, a width of 150, spacing of 10 and 2 rows gives
                // (150 + 10) * 2 - 10 = 310.
                mainGrid.HeightRequest = (ItemLookup.Width + mainGrid.RowSpacing) * tileRows - mainGrid.RowSpacing;
            }
        }
    }
}
