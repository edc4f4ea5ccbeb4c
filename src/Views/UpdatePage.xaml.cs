/*
 * Downloads an update package each time the page appears and, only when the view model reports
 * success, hands the same path to a platform-registered installer.
 */
using System;
using System.Threading.Tasks;
using WelteNor.Interfaces;
using WelteNor.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdatePage : ContentPage
    {
        UpdateViewModel vm;
        /// <summary>
        /// Set once per process; the environment variable overrides the fallback URL, and this one
        /// string feeds both download and install.
        /// </summary>
        private static readonly string updatePath = Environment.GetEnvironmentVariable("WELTENOR_UPDATE_URL") ?? "https://updates.example/weltenor.apk";
        public UpdatePage()
        {
            InitializeComponent();
            this.BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";
            vm = new UpdateViewModel();
            BindingContext = vm;
            // Appearing fires on every showing of the page, so the download repeats each time.
            this.Appearing += OverviewPage_Appearing;
        }
        private async void OverviewPage_Appearing(object sender, EventArgs e)
        {
            await this.DownloadUpdate();
        }
        private async Task DownloadUpdate()
        {
            bool success = await vm.DownloadUpdate(updatePath);
            if (success)
            {
                // The installer is looked up through DependencyService, so a platform project must
                // register an IApkInstaller implementation.
                DependencyService.Get<IApkInstaller>().InstallPackageAndroidQAndAbove(updatePath);
            }
        }
    }
}
