using System;
using System.Linq;
using System.Threading.Tasks;
using WelteNor.Views.CablingContentPages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CablingWarehousePage : ContentPage
    {
        public CablingWarehousePage()
        {
            // This must run first, because it assigns mainGrid and the tile fields that are used
            // below.
            InitializeComponent();
            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";

            #region Overview Views
            //Pick Prod Order
            PickProdOrder.Title = "Pick Prod Order";
            // The value has the form "font file#family name", and the glyph below only renders
            // with this font.
            PickProdOrder.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            PickProdOrder.FontSize = "60";
            PickProdOrder.Value = "\uf46d";
            PickProdOrder.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await PickProductionOrderAsync(PickProdOrder);
                }),
            });

            //Item Lookup
            ItemLookup.Title = "Item Lookup";
            ItemLookup.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            ItemLookup.FontSize = "60";
            ItemLookup.Value = "\uf1e5";
            ItemLookup.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await ItemLookupAsync(ItemLookup);
                }),
            });
            #endregion
        }

        #region Navigation functions/methods & Opening Pages 
        /// <summary>
        /// Pick Production Order Method
        /// </summary>
        /// <returns></returns>
        private async Task PickProductionOrderAsync(ContentView contentView)
        {
            //Haptic feedback
            await Helper.VibrateButtonClick(contentView);
            // The haptic feedback is awaited first, so the vibration happens before the new page
            // is pushed.
            await Navigation.PushAsync(new CablingPickProductionOrder());
        }

        private async Task ItemLookupAsync(ContentView contentView)
        {
            //Haptic feedback
            await Helper.VibrateButtonClick(contentView);
        }
        #endregion

        /// <summary>
        /// This looks at the size of the page when it is created so it will know the grid size 
        /// using that to define how large the mainGrid is
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        protected override void OnSizeAllocated(double width, double height)
        {
            // The base call runs first so normal layout still happens before mainGrid is resized.
            base.OnSizeAllocated(width, height);

            //get the column definitions and row definitions in the grid
            int columncount = mainGrid.ColumnDefinitions.Count;
            // Each row is made as tall as a tile is wide, so the tiles come out square. For
            // example, one row with a 150-wide tile and a spacing of 6 gives (150 + 6) * 1 - 6 =
            // 150.
            int rowcount = mainGrid.RowDefinitions.Count;

            //only resize when grid is built
            if (columncount > 0 && rowcount > 0)
            {
                //resize
                mainGrid.HeightRequest = (PickProdOrder.Width + mainGrid.RowSpacing) * rowcount - mainGrid.RowSpacing;
            }
        }
    }
}
