/*
 * Builds a menu page of three tappable tiles, each opening a different packing or lookup screen,
 * and keeps its grid tall enough to fit square tiles. The constructor gives each tile a title, an
 * icon glyph and a tap command. A tap first awaits the shared vibration feedback on the tapped
 * tile and only then pushes the next page onto the navigation stack. After every layout pass, the
 * grid height is recomputed from the width of the first tile.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PackingPage : ContentPage
    {
        public PackingPage()
        {
            InitializeComponent();

            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";

            Kitting.Title = "Kitting";
            // The part before '#' names the font file and the part after it names the font family
            // inside that file, so the glyph in Value is drawn from that icon font.
            Kitting.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            Kitting.FontSize = "60";
            Kitting.Value = "\uF468";
            // The tapped tile is passed in so the feedback plays on the view the user touched.
            Kitting.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await KittingAsync(Kitting);
                })
            });

            MoveKit.Title = "Move Kit";
            MoveKit.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            MoveKit.FontSize = "60";
            MoveKit.Value = "\uF362";
            MoveKit.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await MoveKitAsync(MoveKit);
                })
            });

            ItemLookup.Title = "Item Lookup";
            ItemLookup.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            ItemLookup.FontSize = "60";
            ItemLookup.Value = "\uF1E5";
            ItemLookup.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await ItemLookupAsync(ItemLookup);
                })
            });
        }

        private async Task KittingAsync(ContentView contentView)
        {
            // Awaiting the feedback first means the new page is pushed only after it has finished.
            await Helper.VibrateButtonClick(contentView);

            await Navigation.PushAsync(new PackingContentPages.Kitting.KittingMainPage());
        }

        private async Task MoveKitAsync(ContentView contentView)
        {
            await Helper.VibrateButtonClick(contentView);

            await Navigation.PushAsync(new PackingContentPages.MoveKit.TaskListPage());
        }

        private async Task ItemLookupAsync(ContentView contentView)
        {
            await Helper.VibrateButtonClick(contentView);

            await Navigation.PushAsync(new SharedPages.Items.ItemLookupPage());
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            //Calculates the number of grid rows and columns
            int columnCount = mainGrid.ColumnDefinitions.Count;
            // Each row is taken to be as tall as a tile is wide, with spacing only between rows.
            // For example, a 100-wide tile, 10 spacing and 3 rows give (100 + 10) * 3 - 10 = 320.
            // The guard below leaves the height unchanged when the grid has no rows or columns.
            int rowCount = mainGrid.RowDefinitions.Count;

            /*
            Sets the height of the grid
            width = height of the tile
            rowSpacing = distance between rows
            rowCount = number of rows
            */
            if (columnCount > 0 && rowCount > 0)
                mainGrid.HeightRequest = (Kitting.Width + mainGrid.RowSpacing) * rowCount - mainGrid.RowSpacing;
        }
    }
}
