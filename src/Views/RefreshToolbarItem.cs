using Xamarin.Forms;

namespace WelteNor.Views
{
    /// <summary>
    /// Toolbar button that reloads the page's list; the page handles Clicked.
    /// </summary>
    public class RefreshToolbarItem : ToolbarItem
    {
        public RefreshToolbarItem()
        {
            Text = "Refresh";
        }
    }
}
