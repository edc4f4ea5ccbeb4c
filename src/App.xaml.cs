using WelteNor.Interfaces;
using WelteNor.Models.Data.API;
using WelteNor.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// The device's keyboard state, read by the pages' keyboard toolbar buttons.
        /// </summary>
        public ISoftwareKeyboardService Softwarekeyboardservice { get; }

        public App()
        {
            InitializeComponent();

            // Live is the server until the login page's logo button chooses another.
            Properties["apiConnection"] = ApiConnection.Live();
            Properties[AppConstants.Settings.CameraButtonEnabled] = true;
            Properties["loginResponse"] = null;

            Softwarekeyboardservice = DependencyService.Get<ISoftwareKeyboardService>();

            MainPage = new SplashPage();
        }
    }
}
