/*
 * Shows a list of tasks that is loaded through the view model each time the page appears and
 * whenever the refresh toolbar item is tapped. Picking a task raises the view model's TaskSelected
 * event. The page then asks the user to choose a printer and prints that task's sheet. Any failure
 * is reported to the user in an alert.
 */
using System;
using System.Collections.Generic;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.Services;
using WelteNor.ViewModels.SharedPages.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views.SharedPages.Tasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReprintTaskSheetListPage : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and used as the binding context, so the XAML and every
        /// handler share this instance.
        /// </summary>
        private ReprintTaskSheetListViewModel vm;
        public ReprintTaskSheetListPage()
        {
            InitializeComponent();
            this.BackgroundImageSource= "Abstract_black_background_1920x1080.jpg";
            vm = new ReprintTaskSheetListViewModel();
            this.BindingContext = vm;
            vm.TaskSelected += Vm_TaskSelected;
            this.Appearing += ItemListPage_Appearing;
        }

        private async void ItemListPage_Appearing(object sender, EventArgs e)
        {
            try
            {
                await vm.Search();
            }
            catch (Exception)
            {
                await DisplayAlert("ERROR", "Could not load task list", "OK");
                // A failed load closes the page instead of leaving an empty list.
                await Navigation.PopAsync();
            }
        }

        private async void Vm_TaskSelected(RALRENOR_Daily_Production_Schedule task)
        {
            try
            {

                // Clears the selection before printing, so it stays cleared even if printing is
                // cancelled or fails.
                vm.SelectedTask = null;
                List<string> printerNames = await vm.GetPalletTagsPrintersNames();
                // Returns the chosen printer name, "CANCEL" for the cancel button, or null if the
                // sheet is dismissed.
                string res = await DisplayActionSheet("CHOOSE PRINTER", "CANCEL", null, printerNames.ToArray());
                if (res != null && res != "CANCEL")
                {
                    await vm.PrintTaskSheet(res, task.TaskID);
                    await DisplayAlert("PRINTED", "The task sheet has been printed", "OK");

                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("ERROR", "Error printing task sheet. " + ex.Message, "OK");
            }

        }

        private async void RefreshToolbarItem_Clicked(object sender, EventArgs e)
        {
            try
            {
                await vm.Search();
            }
            catch (Exception)
            {
                await DisplayAlert("ERROR", "Could not load task list", "OK");
                // Same handling as on appearing, so a failed refresh also closes the page.
                await Navigation.PopAsync();
            }
        }
    }
}
