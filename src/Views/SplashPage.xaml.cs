/*
 * Shows a centred logo on a dark red page, plays a scale animation when the page appears, and then
 * replaces the app's main page with the login page.
 */
using System;
using Xamarin.Forms;

namespace WelteNor.Views
{
    public class SplashPage : ContentPage
    {
        Image splashImage;

        public SplashPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            var absoluteLayout = new AbsoluteLayout();
            splashImage =
                new Image
                {
                    Source = "RALRENOR.png",
                    WidthRequest = 100,
                    HeightRequest = 100,
                };
            AbsoluteLayout.SetLayoutFlags(splashImage, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(splashImage, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            absoluteLayout.Children.Add(splashImage);
            BackgroundColor = Color.FromHex("#8B0000");
            Content = absoluteLayout;
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The image already starts at scale 1, so this step works as a one-second pause before
            // the shrink.
            await splashImage.ScaleTo(1, 1000);
            await splashImage.ScaleTo(0.8, 1000, Easing.Linear);
            await splashImage.ScaleTo(150, 500, Easing.Linear);
            // Assigning MainPage instead of pushing discards the splash page, so back navigation
            // cannot return to it.
            Application.Current.MainPage = new LoginPage();

        }
    }
}
