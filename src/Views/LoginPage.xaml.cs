/*
 * Drives the login screen: credentials come from the two text fields, from a combined
 * "user;password" string typed into the username field, or from a scanned QR code, and all three
 * paths end in LoginAsync. LoginAsync locks the form, checks the server's required build number,
 * sends the authentication request and stores the result in
 * Application.Current.Properties["loginResponse"]. Callers swap the main page only when it returns
 * true. The page also decides whether the camera button may be used and lets the user switch
 * between live and test API connections, which share the "apiConnection" application property.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using WelteNor.CustomControls;
using WelteNor.Interfaces;
using WelteNor.Models.Authenticate;
using WelteNor.Models.Data.API;
using GetVersionCode = WelteNor.Models.Data.API.AlmeviaARS.Endpoints.WelteNorVersionCode.GetVersionCode;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        private ApiConnection apiConnection;
        CancellationTokenSource cts = new CancellationTokenSource();
        IDownloader downloader = DependencyService.Get<IDownloader>();

        public LoginPage()
        {
            InitializeComponent();
            animationView.IsVisible = false;

            // Get verison number for login page
            lblVersion.Text = Version.Plugin.CrossVersion.Current.Version;
            // The key must already exist before this page is built, because the dictionary indexer
            // throws on a missing key; a stored object of another type gives null.
            apiConnection = Application.Current.Properties["apiConnection"] as ApiConnection;
            Appearing += LoginPage_Appearing;
        }

        private async void LoginPage_Appearing(object sender, EventArgs e)
        {
            // Devices whose manufacturer string contains either listed name never get a camera
            // permission request and always have the camera button turned off.
            if (!DeviceInfo.Manufacturer.ToUpper().Contains("HONEYWELL") && !DeviceInfo.Manufacturer.ToUpper().Contains("CHAINWAY"))
            {
                var status = await Permissions.CheckStatusAsync<Permissions.Camera>();

                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.Camera>();
                }

                if (status != PermissionStatus.Granted)
                {
                    Application.Current.Properties[AppConstants.Settings.CameraButtonEnabled] = false;
                }
                else
                {
                    Application.Current.Properties[AppConstants.Settings.CameraButtonEnabled] = true;
                }
            }
            else
            {
                Application.Current.Properties[AppConstants.Settings.CameraButtonEnabled] = false;
            }
            // Runs after CameraButtonEnabled has been written on every branch, so the button sees
            // the value just decided.
            btnCamera.SetIsEnabled();
        }

        private async void TxtUsername_Completed(object sender, EventArgs e)
        {
            // Text containing ';' is taken as a combined "username;password" value and logged in
            // directly; otherwise Enter just moves focus to the password field.
            if (txtUsername.Text != null && txtUsername.Text.Contains(";"))
            {
                var isValid = await LoginAsync(txtUsername.Text);

                if (isValid != null && (bool)isValid)
                {
                    Application.Current.MainPage = new MainPage();
                }
            }
            else
            {
                txtPassword.Focus();
            }
        }

        private async void TxtPassword_Completed(object sender, EventArgs e)
        {
            var isValid = await LoginAsync();

            if (isValid != null && (bool)isValid)
            {
                Application.Current.MainPage = new MainPage();
            }
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            await Helper.VibrateButtonClick(sender);

            var isValid = await LoginAsync();

            if (isValid != null && (bool)isValid)
            {
                Application.Current.MainPage = new MainPage();
            }
        }

        /// <summary>
        /// Returns true on a permitted login, false after showing an error alert, and null when the
        /// app has been sent to the update page; callers navigate only on true.
        /// </summary>
        private async Task<bool?> LoginAsync(string scannedCredentials = null)
        {
            try
            {
                animationView.IsVisible = true;
                btnLogin.IsEnabled = false;
                txtUsername.IsEnabled = false;
                txtPassword.IsEnabled = false;
                btnCamera.IsEnabled = false;

                string username;
                string password;
                if (scannedCredentials != null)
                {
                    //Let's clean up the scanned credentials first
                    char[] arr = scannedCredentials.ToCharArray();
                    // Scanned text keeps only letters, digits, whitespace, ';' and '-', so
                    // "user1;pa$s-9\n" becomes "user1;pas-9\n" and then "user1;pas-9" after Trim.
                    arr = Array.FindAll<char>(arr, (c => (char.IsLetterOrDigit(c) || char.IsWhiteSpace(c) || c == ';' || c == '-')));
                    scannedCredentials = new String(arr);

                    username = scannedCredentials.Trim();
                    // A scan carries no separate password; it is filled from the part after ';'
                    // further down, or left empty.
                    password = string.Empty;
                }
                else
                {
                    username = txtUsername.Text ?? "";
                    password = txtPassword.Text ?? "";
                }

                // The fields are cleared before the request, so every failure branch later has to
                // re-enable them for a new attempt.
                txtUsername.Text = string.Empty;
                txtPassword.Text = string.Empty;

                await Task.Delay(100);

                // Only the first two parts are used, so "a;b;c" gives username "a" and password
                // "b"; a text-field username containing ';' also overrides the typed password.
                if (username.Contains(";"))
                {
                    string[] splitData = username.Split(';');
                    username = splitData[0];
                    password = splitData[1];
                }

                // Check to see if the version number is up to date first
                GetVersionCode.Request updateRequest = new GetVersionCode.Request();
                // Send is run on the thread pool so the synchronous request does not block the UI
                // thread; the same pattern is used for the login request below.
                var updateResponse = await Task.Run(() => updateRequest.Send());

                // The version check only applies when the server answers OK; any other status
                // skips it and login continues.
                if (updateResponse.StatusCode == HttpStatusCode.OK)
                {
                    // If the content is not an integer, Convert throws and the catch block shows
                    // the generic server error.
                    var versionCode = Convert.ToInt32(updateResponse.Content);

                    // If not up to date then...
                    if (Convert.ToInt32(VersionTracking.CurrentBuild) < versionCode)
                    {
                        // Redirect to the update page
                        Application.Current.MainPage = new UpdatePage();

                        // Clear out the login response 
                        //(This has to be done because after the page redirect, 
                        // the person can still login because they are still logged in)
                        Application.Current.Properties["loginResponse"] = null;

                        // Hide loader
                        animationView.IsVisible = false;

                        // Clear out the username and password fields
                        txtPassword.Text = "";
                        txtUsername.Text = "";

                        // Enable the elements again
                        btnLogin.IsEnabled = true;
                        txtUsername.IsEnabled = true;
                        txtPassword.IsEnabled = true;
                        btnCamera.SetIsEnabled();

                        // Return null so then it doesn't get to preform the following actions
                        return null;
                    }
                }

                // Uses the current apiConnection field, which ImageButton_Clicked replaces when
                // the user picks Live or Test.
                Request request = new Request(username, password, apiConnection);
                var response = await Task.Run(() => { return request.Send(); });

                // A 500 response leaves the cleared fields empty and re-enables them without
                // further changes.
                if (response.StatusCode == HttpStatusCode.InternalServerError)
                {
                    Application.Current.Properties["loginResponse"] = null;
                    animationView.IsVisible = false;
                    await DisplayAlert("Server Error", "Unable to login" + Environment.NewLine + "Please try again", "Ok");

                    btnLogin.IsEnabled = true;
                    txtUsername.IsEnabled = true;
                    txtPassword.IsEnabled = true;
                    btnCamera.SetIsEnabled();
                    return false;
                }
                else if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    Application.Current.Properties["loginResponse"] = null;
                    animationView.IsVisible = false;
                    await DisplayAlert("Bad Request", "Username and password are both required" + Environment.NewLine + "Please try again", "Ok");

                    txtPassword.Text = "";
                    txtUsername.Text = "";

                    btnLogin.IsEnabled = true;
                    txtUsername.IsEnabled = true;
                    txtPassword.IsEnabled = true;
                    btnCamera.SetIsEnabled();
                    return false;
                }

                // Parsing happens before the status check and reads only the first element of
                // Data; any exception here falls into the catch block below.
                Models.Authenticate.Response result = JsonConvert.DeserializeObject<ResponseContainer>(response.Content).Data[0];
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // LoginAsync succeeds only when the result is non-null, LoggedIn is true and
                    // one of the security groups matches.
                    if (result != null && result.LoggedIn == true)
                    {
                        // Check for the Scanner login allowed permission
                        if (result.SecurityGroups.Where(s => s.Name.ToLower() == "scanner_login_allow").Count() > 0)
                        {
                            // Only this path stores a response and leaves the inputs disabled; the
                            // caller replaces the main page right after.
                            Application.Current.Properties["loginResponse"] = result;

                            animationView.IsVisible = false;
                            return true;
                        }
                    }

                    Application.Current.Properties["loginResponse"] = null;
                    animationView.IsVisible = false;
                    await DisplayAlert("Login Failure", "Invalid username and/or password or you don't have permission to use the app", "Ok");

                    txtUsername.Focus();

                    btnLogin.IsEnabled = true;
                    txtUsername.IsEnabled = true;
                    txtPassword.IsEnabled = true;
                    btnCamera.SetIsEnabled();
                    return false;
                }
                else
                {
                    // Any status other than 500, 400 or OK ends here and then falls through to the
                    // shared re-enable code below.
                    Application.Current.Properties["loginResponse"] = null;
                    animationView.IsVisible = false;
                    await DisplayAlert("Server Error", "Unable to login" + Environment.NewLine + "Please try again", "Ok");
                }

                btnLogin.IsEnabled = true;
                txtUsername.IsEnabled = true;
                txtPassword.IsEnabled = true;
                btnCamera.SetIsEnabled();
                return false;
            }
            catch (Exception)
            {
                // Unlike the other failure paths, this path does not clear "loginResponse", so a
                // value stored by an earlier login is left as it was.
                animationView.IsVisible = false;
                await DisplayAlert("Server Error", "Unable to login" + Environment.NewLine + "Please try again", "Ok");

                btnLogin.IsEnabled = true;
                txtUsername.IsEnabled = true;
                txtPassword.IsEnabled = true;
                btnCamera.SetIsEnabled();
                return false;
            }
        }

        /// <summary>
        /// Handles the camera button by scanning a QR code and passing the text straight to
        /// LoginAsync.
        /// </summary>
        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            try
            {
                await Helper.VibrateButtonClick(sender);

                var qrScanner = DependencyService.Get<IQrScanningService>();

                var credentials = await qrScanner.ScanAsync();

                // An empty result returns without logging in; a null result is not caught here, so
                // LoginAsync receives null and falls back to the text fields.
                if (credentials == string.Empty)
                {
                    return;
                }

                var isValid = await LoginAsync(credentials);

                if (isValid != null && (bool)isValid)
                {
                    Application.Current.MainPage = new MainPage();
                }
            }
            catch (Exception)
            {
                // Failures from the scanner or from navigation reset the fields and return focus
                // to the username field without showing an alert.
                txtUsername.Text = string.Empty;
                txtPassword.Text = string.Empty;
                txtUsername.Focus();
            }
        }

        private async void ImageButton_Clicked(object sender, EventArgs e)
        {
            // Cancel returns a value that matches neither option, so neither branch runs and the
            // connection stays unchanged.
            string action = await DisplayActionSheet("Choose database connection", "Cancel", null,
                "Live",
                "Test");

            if (action == "Live")
            {
                // The new connection is written both to the application property, which new
                // LoginPage instances read, and to this page's field, which the next LoginAsync
                // call uses.
                Application.Current.Properties["apiConnection"] = ApiConnection.Live();
                apiConnection = ApiConnection.Live();

                // Live mode turns the status bar dark red and the navigation bar black, so the
                // active connection can be seen at a glance.
                DependencyService.Get<IStatusBarColor>().ChangeStatusColor("#8b0000"); // Change the notification bar
                DependencyService.Get<INavigationBarColor>().ChangeNavigationColor(Color.Black.ToHex()); // Change the bottom bar
            }

            if (action == "Test")
            {
                Application.Current.Properties["apiConnection"] = ApiConnection.Test();
                apiConnection = ApiConnection.Test();

                // Test mode turns both bars blue.
                DependencyService.Get<IStatusBarColor>().ChangeStatusColor(Color.Blue.ToHex()); // Change the notification bar
                DependencyService.Get<INavigationBarColor>().ChangeNavigationColor(Color.Blue.ToHex()); // Change the bottom bar
            }
        }
    }
}
