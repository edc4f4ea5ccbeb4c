using Xamarin.Forms;

namespace WelteNor
{
    /// <summary>
    /// Toolbar button that shows or hides the keyboard; the page handles Clicked.
    /// </summary>
    public class KeyboardToolbarItem : ToolbarItem
    {
        public KeyboardToolbarItem()
        {
            Text = "Keyboard";
        }
    }
}
