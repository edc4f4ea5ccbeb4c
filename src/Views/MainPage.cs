/*
 * Builds the flyout menu in code. The menu is a list of labels, and each selection maps through a
 * dictionary to a MenuItemType. NavigateTo replaces Detail with a new NavigationPage holding a new
 * page each time. Logout instead clears the stored login and replaces the whole application page
 * with the login page.
 */
using System.Collections.Generic;
using System.Linq;
using WelteNor.Models;
using Xamarin.Forms;

namespace WelteNor.Views
{
    /// <summary>
    /// The menu shown after login: a flyout of the MenuItemType entries that have a page, each
    /// opened inside a NavigationPage, starting on Overview.
    /// </summary>
    public class MainPage : FlyoutPage
    {
        /// <summary>
        /// The labels are both the displayed text and the lookup keys, so renaming one changes
        /// both.
        /// </summary>
        private static readonly Dictionary<string, MenuItemType> menuItems = new Dictionary<string, MenuItemType>
        {
            { "Overview", MenuItemType.Overview },
            { "Warehouse", MenuItemType.Warehouse },
            { "Custom Packaging", MenuItemType.Packing },
            { "Shipping", MenuItemType.Shipping },
            { "Cabling Warehouse", MenuItemType.CablingWarehouse },
            { "Inventory", MenuItemType.Inventory },
            { "About", MenuItemType.About },
            { "Logout", MenuItemType.Logout }
        };

        public MainPage()
        {
            var menu = new ListView { ItemsSource = menuItems.Keys.ToList() };
            menu.ItemSelected += (sender, e) =>
            {
                // Clearing the selection below raises ItemSelected again with null; this return
                // ignores that second call.
                if (e.SelectedItem == null) return;
                // Clearing the selection lets the same entry be chosen again later.
                menu.SelectedItem = null;
                NavigateTo(menuItems[(string)e.SelectedItem]);
            };
            Flyout = new ContentPage { Title = "Menu", BackgroundColor = Color.FromHex("#8B0000"), Content = menu };
            Detail = new NavigationPage(new OverviewPage());
        }

        private void NavigateTo(MenuItemType id)
        {
            // Closes the flyout before the page is switched.
            IsPresented = false;
            switch (id)
            {
                // Each choice builds a new page, so returning to a section starts it fresh and
                // drops its old navigation stack.
                case MenuItemType.Overview: Detail = new NavigationPage(new OverviewPage()); break;
                case MenuItemType.Warehouse: Detail = new NavigationPage(new WarehousePage()); break;
                case MenuItemType.Packing: Detail = new NavigationPage(new PackingPage()); break;
                case MenuItemType.Shipping: Detail = new NavigationPage(new ShippingPage()); break;
                case MenuItemType.CablingWarehouse: Detail = new NavigationPage(new CablingWarehousePage()); break;
                case MenuItemType.Inventory: Detail = new NavigationPage(new InventoryPage()); break;
                case MenuItemType.About: Detail = new NavigationPage(new AboutPage()); break;
                case MenuItemType.Logout:
                    // As after an update check: the user is signed out and the server choice stays.
                    Application.Current.Properties["loginResponse"] = null;
                    Application.Current.MainPage = new LoginPage();
                    break;
            }
        }
    }
}
