using Xamarin.Forms;

namespace WelteNor.Views
{
    /// <summary>
    /// Busy indicator shown while a page waits for the server.
    /// </summary>
    public class Loader : ActivityIndicator
    {
        public Loader()
        {
            Color = Color.DarkRed;
            IsRunning = true;
        }
    }
}
