/*
 * Drives the login page and what follows it: typed or scanned credentials, and choosing the Live
 * or Test server through the logo. It also covers the update on a higher version code, the menu
 * pages and the overview counts. Tests with login: false start at the login page, and the rest
 * start from the Overview. Refusals are checked by the alert titles the app raises.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace WelteNor.Tests
{
    public class LoginTests
    {
        [Fact]
        public void Job2_TypedLoginOpensOverview()
        {
            using var s = new Session(login: false);
            // Entering a user name moves on to the password. Typing the password only fills it in,
            // and clicking Login sends it.
            s.Run("enter txtUsername jdoe");
            var screen = s.Expect("=== Overview ===", "type txtPassword secret", "click Login");
            Assert.Contains("[tile BulkToPull Bulk To Pull: 2]", screen);
        }

        [Fact]
        public void Job3_UserSemicolonPasswordTypedOrScanned()
        {
            using var s = new Session(login: false);
            // A single "user;password" entry logs in without touching the password field.
            s.Expect("=== Overview ===", "enter txtUsername asmith;pass123");
            s.Expect("=== LoginPage ===", "menu Logout");
            // The camera button reads the same user;password format from a scan.
            s.Expect("=== Overview ===", "scan jdoe;secret", "click btnCamera");
        }

        [Fact]
        public void Job4_TestServerChosenByTheLogo()
        {
            // Only the Test server knows this user.
            using var s = new Session(login: false, testData: d => d["Users"].AsArray().Add(JsonNode.Parse(
                "{\"Username\":\"TESTER\",\"Password\":\"t1\",\"SecurityGroups\":[{\"Name\":\"Scanner_Login_Allow\"}]}")));
            s.Expect("Login Failure", "type txtUsername tester", "enter txtPassword t1");
            s.Run("answer Ok");
            // Tapping the logo offers Live, Test or Cancel. Choosing Test changes the status bar
            // colour.
            s.Expect("-- action sheet \"Choose database connection\": [Live] [Test] [Cancel]", "click ralrenor_logo_white.png");
            var screen = s.Run("answer Test");
            Assert.Contains("(status bar colour #FF0000FF)", screen);
            s.Expect("=== Overview ===", "type txtUsername tester", "enter txtPassword t1");
            s.Expect("=== LoginPage ===", "menu Logout");
            // Logout keeps the server choice.
            s.Expect("=== Overview ===", "type txtUsername tester", "enter txtPassword t1");
        }

        [Fact]
        public void Job5_HigherVersionCodeDownloadsTheUpdate()
        {
            using var s = new Session(login: false);
            // A server version code of 2 leads to Update App and the installer instead of the
            // Overview.
            s.Live.VersionCode = 2;
            s.Run("type txtUsername jdoe");
            var screen = s.Expect("(installer: would install", "enter txtPassword secret");
            Assert.Contains("=== Update App ===", screen);
            // The installed file is the one downloaded from the path ending in
            // /update/weltenor.apk.
            Assert.EndsWith("/update/weltenor.apk", Host.Driver.Installer.Installed);
        }

        [Fact]
        public void Job6_MenuOpensEachPageInsideANavigationPage()
        {
            using var s = new Session();
            // Each menu entry opens a page titled after the entry. The loop ends on Overview,
            // whose toolbar has Refresh.
            foreach (var (entry, title) in new[] { ("Warehouse", "Warehouse"), ("Custom Packaging", "Custom Packaging"), ("Shipping", "Shipping"), ("Cabling Warehouse", "Cabling Warehouse"), ("Inventory", "Inventory"), ("About", "About"), ("Overview", "Overview") })
                s.Expect($"=== {title} ===", $"menu {entry}");
            Assert.Contains("toolbar: [Refresh]", s.Driver.Screen());
            s.Expect("=== LoginPage ===", "menu Logout");
        }

        [Fact]
        public void Job7_OverviewCountsComeFromTheServerData()
        {
            using var s = new Session();
            var screen = s.Driver.Screen();
            foreach (var tile in new[] { "Bulk To Pull: 2", "Rush To Pull: 1", "Putaway Rec: 2", "Putaway FG: 1", "NIB Review: 1" })
                Assert.Contains(tile, screen);
            // Clearing the exclusions drops NIB Review to 0 after a refresh, so that tile counts
            // exclusions.
            s.Live.Exclusions.Clear();
            Assert.Contains("NIB Review: 0", s.Run("toolbar Refresh"));
        }

        [Fact]
        public void Job8_AboutShowsTheVersion()
        {
            using var s = new Session();
            // About shows the version name, 1.0.0.
            Assert.Contains("WMS 1.0.0", s.Expect("=== About ===", "menu About"));
        }

        [Theory]
        [InlineData("jdoe", "", "Bad Request")]
        [InlineData("jdoe", "wrong", "Login Failure")]
        [InlineData("visitor", "guest", "Login Failure")]
        public void LoginRefusals(string user, string password, string alert)
        {
            using var s = new Session(login: false);
            // An empty user is never typed. An empty password means clicking Login instead, which
            // gives Bad Request.
            if (user != "") s.Run($"type txtUsername {user}");
            s.Expect($"-- alert \"{alert}\"", password == "" ? "click Login" : $"enter txtPassword {password}");
        }

        [Fact]
        public void LoginWithUntouchedFieldsIsABadRequest()
        {
            using var s = new Session(login: false);
            s.Expect("-- alert \"Bad Request\"", "click Login");
        }

        [Fact]
        public void ServerFaultShowsServerError()
        {
            using var s = new Session(login: false);
            // With the user list set to null the server fails, and the app shows Server Error.
            s.Live.Users = null;
            s.Expect("-- alert \"Server Error\"", "type txtUsername jdoe", "enter txtPassword secret");
        }
    }
}
