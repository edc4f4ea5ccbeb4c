/*
 * Builds a page whose InventoryCount tile gets its title, icon font and glyph in code, passes taps
 * to Helper.VibrateButtonClick, and resizes the grid on each layout pass.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryPage : ContentPage
    {
        public InventoryPage()
        {
            InitializeComponent();

            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";

            InventoryCount.Title = "Inventory Count";
            InventoryCount.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            InventoryCount.FontSize = "60";
            InventoryCount.Value = "\uf1ec";

            // The command wraps the async handler so the tap can await it.
            InventoryCount.GestureRecognizers.Add((new TapGestureRecognizer { Command = new Command(async () => await InventoryCountAsync(InventoryCount)) }));
        }

        private async Task InventoryCountAsync(ContentView contentView)
        {
            await Helper.VibrateButtonClick(contentView);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            int columns = mainGrid.ColumnDefinitions.Count;
            int rows = mainGrid.RowDefinitions.Count;

            // Each row is taken as tall as the tile is wide, with spacing only between rows; 3
            // rows, width 100, spacing 10 give 110*3-10 = 320.
            if (columns > 0 && rows > 0)
                mainGrid.HeightRequest = (InventoryCount.Width + mainGrid.RowSpacing) * rows - mainGrid.RowSpacing;
        }
    }
}
