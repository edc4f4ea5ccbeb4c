using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views.CablingContentPages {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class CablingPickProductionOrderItem : global::Xamarin.Forms.ContentPage {
        public bool ClearForm { get; set; }

        private async void CablingPickProductionOrder_Appearing(object sender, EventArgs e)
        {
            vm.IsBusy = true;

            // When no item is left, the page pops and returns before clearing IsBusy, so the
            // spinner stays visible until the page is gone.
            if (!await vm.GetNextItemToPickAsync())
            {
                await DisplayAlert("Complete", "There are no more items to pick", "OK");
                await Navigation.PopAsync();

                return;
            }

            // Only one of the two entries is visible at a time, so focus goes to whichever the
            // view model currently shows.
            if (vm.ScannerEntryVisible)
            {
                scannerEntry.Focus();
            }
            else
            {
                keyboardEntry.Focus();
            }

            vm.IsBusy = false;
        }

        private async void Entry_Completed(object sender, EventArgs e) { }

        private void Button_Clicked_1(object sender, EventArgs e)
        {
            // Focus is set after the switch so it lands on the entry that has just become visible.
            vm.SwitchVisibility.Execute(null);

            if (vm.ScannerEntryVisible)
            {
                scannerEntry.Focus();
            }
            else
            {
                // Unfocusing first makes the keyboard entry take focus again even if it already
                // held it.
                keyboardEntry.Unfocus();
                keyboardEntry.Focus();
            }
        }

        private WelteNor.ViewModels.CablingContentPages.CablingPickProductionOrderItemViewModel vm =
            new ViewModels.CablingContentPages.CablingPickProductionOrderItemViewModel();
    }
}
