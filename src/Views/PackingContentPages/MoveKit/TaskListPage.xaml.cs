/*
 * Lists packaging tasks for moving kits and lets the user choose one by typing or scanning its
 * exact Task_ID, which sets the view model's SelectedTask. The view model's TaskSelected event
 * then drives a prompt for the destination bin, and the kit is moved through vm.MoveKit. Every
 * move attempt ends by clearing the selection and reloading the list through Refresh. Refresh also
 * puts focus back in the search entry so the next scan can go straight in.
 */
using System;
using System.Linq;
using WelteNor.ViewModels.PackingContentPages.MoveKit;
using WelteNor.CustomControls;
using WelteNor.Converters;
using WelteNor.Interfaces;
using WelteNor.Models.Data.API.AlmeviaARS.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views.PackingContentPages.MoveKit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaskListPage : ContentPage
    {
        private readonly App app = (App)App.Current;
        TaskListViewModel vm;
        // Reference to the virtual soft keyboard service
        private ISoftwareKeyboardService _softwarekeyboardservice;
        /// <summary>
        /// Holds the entry that last gained focus; only searchEntry reports focus, so until it has
        /// been focused the keyboard toolbar button does nothing.
        /// </summary>
        private ExtendedEntry _currententry;

        public TaskListPage()
        {
            InitializeComponent();
            _softwarekeyboardservice = app.Softwarekeyboardservice;
            BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";
            vm = new TaskListViewModel();
            BindingContext = vm;
            // Handlers are attached once in the constructor, so each appearance of the page
            // reloads the list without subscribing again.
            vm.TaskSelected += Vm_TaskSelected;
            Appearing += ItemListPage_Appearing;           
            searchEntry.Focused += SearchEntry_Focused;
        }

        private async void Vm_TaskSelected(View_Packaging_Task_Header Task)
        {
            try
            {
                
                // The prompt returns null on CANCEL, and an empty answer is treated the same; -1
                // sets no length limit on the input.
                var response = await DisplayPromptAsync("KIT LOCATION", "Scan destination bin", "OK", "CANCEL", null, -1, Keyboard.Text, "");
                if (response == null || response.Length == 0)
                    return;
                // The scanned bin code is upper-cased before the move, so "a12" is sent as "A12".
                await vm.MoveKit(response.ToUpper());
            }
            catch (MoveKitException ex)
            {
                await DisplayAlert("ERROR", "Error moving kit: " + ex.Message, "OK");
                return;
            }
            catch (Exception ex)
            {
                await DisplayAlert("ERROR", "Unknown error", "OK");
                return;
            }
            finally
            {
                // Finally also runs after a cancelled prompt or a failed move, so the selection is
                // always cleared and the list reloaded.
                vm.SelectedTask = null;
                await Refresh();
            }
        }

        private void FocusTextBox()
        {
            searchEntry.Focus();
        }

        private void SearchEntry_Focused(object sender, FocusEventArgs e)
        {
            _currententry = sender as ExtendedEntry;
        }

        private void KeyboardToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (_currententry == null) return;
            // The button toggles: it hides the keyboard when it is visible and shows it otherwise.
            if (_softwarekeyboardservice.IsKeyboardVisible)
            {
                _currententry.HideKeyboard();
                return;
            }
            _currententry.ShowKeyboard();
        }

        // Appearing event
        private async void ItemListPage_Appearing(object sender, EventArgs e)
        {
            FocusTextBox();
            await Refresh();
        }

        private async void RefreshToolbarItem_Clicked(object sender, EventArgs e)
        {
            await Refresh();
        }

        // Refresh the viewmodel out of sync with the db
        private async System.Threading.Tasks.Task Refresh()
        {
            try
            {
                await vm.Search();
                FocusTextBox();
            }
            catch (Exception ex)
            {
                await DisplayAlert("ERROR", "Could not load task list", "OK");
                // If the list cannot load, the page closes instead of showing stale data.
                await Navigation.PopAsync();
            }
        }

        private async void CameraButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Helper.VibrateButtonClick(sender);
                var scanner = DependencyService.Get<IQrScanningService>();
                var result = await scanner.ScanAsync();
                // An empty string from the scanner means nothing was scanned, so the selection and
                // the entry stay unchanged.
                if (result == "") return;

                // The match is exact and case-sensitive; if several tasks share the ID only the
                // first is selected, and with no match the selection is left as it was.
                var matches = vm.Tasks.Where(t =>
                {
                    return t.Task_ID == result;
                });
                if (matches.Count() > 0) vm.SelectedTask = matches.First();
                searchEntry.Text = "";
                FocusTextBox();
                return;
            }
            catch (Exception ex)
            {
                return;
            }
        }


        private void searchEntry_Completed(object sender, EventArgs e)
        {
            try
            {
                var result = searchEntry.Text;
                // This uses the same matching as the camera scan, so typed and scanned IDs behave
                // alike.
                if (result == "") return;

                var matches = vm.Tasks.Where(t =>
                {
                    return t.Task_ID == result;
                });
                if (matches.Count() > 0) vm.SelectedTask = matches.First();
                // The entry is cleared whether or not a task matched, ready for the next input.
                searchEntry.Text = "";
                FocusTextBox();
                return;
            }
            catch (Exception ex)
            {
                return;
            }
        }
    }
}
