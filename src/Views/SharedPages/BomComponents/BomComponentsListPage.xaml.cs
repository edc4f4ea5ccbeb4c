/*
 * Shows BOM components from a view model and closes itself when the view model raises ItemSelected
 * or when loading fails.
 */
using System;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.ViewModels.SharedPages.BomComponents;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views.SharedPages.BomComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BomComponentsListPage : ContentPage
    {
        private BomComponentListViewModel vm;

        public BomComponentsListPage(BomComponentListViewModel _vm)
        {
            InitializeComponent();
            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";

            vm = _vm;
            BindingContext = vm;
            vm.ItemSelected += Vm_ItemSelected;

            this.Appearing += BomComponentsListPage_Appearing;
        }

        private async void BomComponentsListPage_Appearing(object sender, EventArgs e)
        {
            // Without a parent item number no search runs, and the page keeps whatever the view
            // model already holds.
            if (this.vm.ParentItemNo != null)
            {
                try
                {
                    await this.vm.Search();
                }
                catch (Exception)
                {
                    // The alert is awaited before leaving, so the page closes only after the user
                    // dismisses it.
                    await DisplayAlert("ERROR", "Could not load BOM components", "OK");
                    this.Navigation.PopAsync();
                }
            }
        }

        private void Vm_ItemSelected(BOM_Component Item)
        {
            // The selected item is ignored here; selection only closes the page.
            Navigation.PopAsync();
        }

    }
}
