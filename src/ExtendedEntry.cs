using WelteNor.Interfaces;
using Xamarin.Forms;

namespace WelteNor
{
    /// <summary>
    /// Entry whose on-screen keyboard is shown and hidden on request, so a scanner can type into it
    /// without the keyboard covering the page.
    /// </summary>
    public class ExtendedEntry : Entry
    {
        public static readonly BindableProperty ShowVirtualKeyboardOnFocusProperty =
            BindableProperty.Create(nameof(ShowVirtualKeyboardOnFocus), typeof(bool), typeof(ExtendedEntry), true);

        public bool ShowVirtualKeyboardOnFocus
        {
            get { return (bool)GetValue(ShowVirtualKeyboardOnFocusProperty); }
            set { SetValue(ShowVirtualKeyboardOnFocusProperty, value); }
        }

        public void ShowKeyboard()
        {
            Focus();
            DependencyService.Get<IVirtualKeyboard>()?.ShowKeyboard();
        }

        public void HideKeyboard()
        {
            DependencyService.Get<IVirtualKeyboard>()?.HideKeyboard();
        }
    }
}
