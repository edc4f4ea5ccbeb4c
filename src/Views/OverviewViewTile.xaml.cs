/*
 * Shows a tile whose title, value, font family and font size are kept on a private view model. The
 * public properties only pass values through to it, and the constructor makes it the binding
 * context for the XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelteNor.ViewModels;

namespace WelteNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverviewViewTile : ContentView
    {
        /// <summary>
        /// Created before the constructor body runs, so it already exists when the constructor
        /// binds it.
        /// </summary>
        OverviewViewTileViewModel vm = new OverviewViewTileViewModel();
        public string Title
        {
            get
            {
                return vm.Header;

            }
            set
            {
                vm.Header = value;
            }
        }
        public string Value
        {
            get
            {
                return vm.ValueToDisplay;

            }
            set
            {
                vm.ValueToDisplay = value;
            }
        }
        public string FontFamily
        {
            get
            {
                return vm.FontFamily;

            }
            set
            {
                vm.FontFamily = value;
            }
        }
        public string FontSize
        {
            get
            {
                return vm.FontSize;

            }
            set
            {
                vm.FontSize = value;
            }
        }
        public OverviewViewTile ()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the built elements bind to this view model.
            this.BindingContext = vm;
        }
    }
}
