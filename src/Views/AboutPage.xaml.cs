/*
 * Builds a Xamarin.Forms page with a background image and writes the app's version string into a
 * text span.
 */
using System.ComponentModel;
using Version.Plugin;
using Xamarin.Forms;

namespace WelteNor.Views {
    [DesignTimeVisible(true)]
    public partial class AboutPage : ContentPage {
        public AboutPage() {
            InitializeComponent();
            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";
            // This must follow InitializeComponent, which creates SpanVersion from the XAML.
            SpanVersion.Text = CrossVersion.Current.Version;
        }
    }
}
