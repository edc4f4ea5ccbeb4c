/*
 * Shows five values fetched from a single view model, loading them each time the page appears and
 * when the refresh toolbar item is clicked; a null result shows an error alert instead.
 */
using System;
using System.Threading.Tasks;
using WelteNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace WelteNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverviewPage : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and also set as BindingContext, so fetches and bindings
        /// share the same instance.
        /// </summary>
        OverviewViewModel vm;

        public OverviewPage()
        {
            InitializeComponent();
            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";
            vm = new OverviewViewModel();
            BindingContext = vm;

            // Loading on Appearing, not in the constructor, refetches the data every time the page
            // is shown again.
            Appearing += OverviewPage_Appearing;
        }

        // FUNCTIONS //

        // populates fields with the data
        private async void OverviewPage_Appearing(object sender, EventArgs e)
        {
            await GetData();
        }

        // reloads the data from the vm
        private async void RefreshToolbarItem_Clicked(object sender, EventArgs e)
        {
            await GetData();
        }

        private async Task GetData()
        {
            OverViewPageResults results = await vm.GetData();
            // On null, the controls keep whatever values they showed before.
            if (results == null)
            {
                await DisplayAlert("ERROR", "Error getting data", "OK");
                return;
            }

            // populate ui with data
            BulkToPull.Value = results.BulkToPull;
            BulkRushToPull.Value = results.BulkRushToPull;
            RecToPutAway.Value = results.RecToPutAway;
            FgToPutAway.Value = results.FgToPutAway;
            NIBReview.Value = results.NIBReview;
        }
    }
}
