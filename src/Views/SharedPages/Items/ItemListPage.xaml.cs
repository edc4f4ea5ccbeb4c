/*
 * Shows an item list bound to the supplied view model. Each time the page appears with a
 * where-used item number set, it runs the where-used search. It pops itself off the navigation
 * stack when that load fails or when the view model reports a selected item.
 */
using System;
using WelteNor.ViewModels.SharedPages.Items;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views.SharedPages.Items
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemListPage : ContentPage
    {

        private ItemListViewModel vm;
        public ItemListPage(ItemListViewModel _vm)
        {
            InitializeComponent();
            this.BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";
            vm = _vm;
            BindingContext = vm;
            vm.ItemSelected += Vm_ItemSelected;
            // Because this handler runs on every appearance rather than only the first, the
            // where-used search repeats whenever the page comes back into view.
            Appearing += ItemListPage_Appearing;
        }

        private async void ItemListPage_Appearing(object sender, EventArgs e)
        {
            if (vm.ItemNoWhereUsed != null)
            {
                try
                {
                    await vm.SearchWhereUsed();
                }
                catch (Exception)
                {
                    await DisplayAlert("ERROR", "Could not load where used", "OK");
                    Navigation.PopAsync();
                }
            }
        }

        private void Vm_ItemSelected(Models.Data.API.Navision.Tables.SelvaRen.Item Item)
        {
            Navigation.PopAsync();
        }
    }
}
