using Xamarin.Forms;

namespace WelteNor.ViewModels.CablingContentPages
{
    /// <summary>
    /// The scanner/keyboard entry toggle of both Pick Production Order pages, as ItemLookupViewModel
    /// has it: exactly one of the two entries is visible, and the button shows the other's icon.
    /// </summary>
    public class ScannerToggleViewModel : BaseViewModel
    {
        private bool scannerEntryVisible = true;
        private bool keyboardEntryVisible;
        private string buttonText = "\uF02A";

        public bool ScannerEntryVisible
        {
            set => SetProperty(ref scannerEntryVisible, value);
            get => scannerEntryVisible;
        }

        public bool KeyboardEntryVisible
        {
            set => SetProperty(ref keyboardEntryVisible, value);
            get => keyboardEntryVisible;
        }

        public string ButtonText
        {
            set => SetProperty(ref buttonText, value);
            get => buttonText;
        }

        public Command SwitchVisibility => new Command(() =>
        {
            ScannerEntryVisible = !ScannerEntryVisible;
            KeyboardEntryVisible = !KeyboardEntryVisible;

            if (ScannerEntryVisible)
                ButtonText = "\U0000F02A";
            else
                ButtonText = "\U0000F11C";
        });
    }
}
