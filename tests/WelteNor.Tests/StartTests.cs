/*
 * Starts the app through the host driver alone, without servers or login, and checks that the
 * splash image and background come first, then the login screen with username entry, login button
 * and version 1.0.0, with no crashes.
 */
using WelteNor.Host;
using Xunit;

// Xamarin.Forms state is global (Application.Current, DependencyService, MessagingCenter).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelteNor.Tests
{
    public class StartTests
    {
        [Fact]
        public void Job1_SplashThenLoginWithVersion()
        {
            string first = null;
            // The callback stores the screen it is handed in first, which must show the splash
            // image and background.
            var driver = Driver.Start(screen => first = screen);

            Assert.Contains("[image RALRENOR.png]", first);
            Assert.Contains("(background #FF8B0000)", first);
            var login = driver.Screen();
            Assert.Contains("[entry txtUsername (Username)]", login);
            Assert.Contains("[button btnLogin \"Login\"]", login);
            Assert.Contains("\n1.0.0\n", login);
            Assert.Empty(driver.Crashes);
        }
    }
}
