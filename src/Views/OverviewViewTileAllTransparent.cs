using Xamarin.Forms;

namespace WelteNor.Views
{
    /// <summary>
    /// An OverviewViewTile with no tinted background, for tile bars that have their own colour.
    /// </summary>
    public class OverviewViewTileAllTransparent : OverviewViewTile
    {
        public OverviewViewTileAllTransparent()
        {
            foreach (var view in ((Grid)Content).Children)
            {
                view.BackgroundColor = Color.Transparent;
            }
        }
    }
}
