using System;
using WelteNor.ViewModels.CablingContentPages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views.CablingContentPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CablingPickProductionOrder : ContentPage
	{
        CablingPickProductionOrderViewModel vm = new CablingPickProductionOrderViewModel();
		public CablingPickProductionOrder ()
		{
			InitializeComponent();
            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";
            this.BindingContext = vm;
            this.Appearing += CablingPickProductionOrder_Appearing;
		}

        /// <summary>
        /// Focus is set on every appearance, not only at construction, so returning to this page
        /// puts the cursor back in the active entry.
        /// </summary>
        private void CablingPickProductionOrder_Appearing(object sender, EventArgs e)
        {
            if (vm.ScannerEntryVisible)
                scannerEntry.Focus();
            else
                keyboardEntry.Focus();
        }

        async void Entry_Completed(object sender, EventArgs e)
        {
        }
        void Button_Clicked(object sender, EventArgs e)
        {
        }

        async void ButtonPickOrders_Clicked(object sender, EventArgs e)
        {
        }

        void NextPage_Disappearing(object sender, EventArgs e)
        {
        }
        void Button_Clicked_1(object sender, EventArgs e)
        {
            // The toggle runs first, so ScannerEntryVisible below is read after the switch and
            // focus goes to whichever entry is now visible.
            vm.SwitchVisibility.Execute(null);
            if (vm.ScannerEntryVisible)
                scannerEntry.Focus();
            else
            {
                // Dropping focus before taking it again lets Focus act even when the keyboard
                // entry already holds focus, so the soft keyboard is shown again.
                keyboardEntry.Unfocus();
                keyboardEntry.Focus();
            }
        }
    }
}
