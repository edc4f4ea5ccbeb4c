/*
 * A Xamarin.Forms page lists kitting tasks from TaskListViewModel, reloads them on appearing, on
 * refresh and when bulk mode changes, and opens a ChildTasksPage for a picked task. Each reload
 * awaits vm.Search, then raises ShowReplacementsTabPage or HideReplacementsTabPage from
 * ReplacementsNeeded, and raises GoToReplacementTagPage only if the user answers YES. A failed
 * reload shows an error and pops the page. A task can also be picked by camera scan or by typing
 * its ID into searchEntry; both match TaskID exactly and set vm.SelectedTask.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.ViewModels.PackingContentPages.Kitting;
using WelteNor.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views.PackingContentPages.Kitting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaskListPage : ContentPage
    {
        private TaskListViewModel vm;
        private ISoftwareKeyboardService _softwarekeyboardservice;
        /// <summary>
        /// Last ExtendedEntry that gained focus. It stays null until the first focus, so the
        /// keyboard button does nothing before then; the `as` cast also leaves it null for other
        /// senders.
        /// </summary>
        private ExtendedEntry _currententry;

        public delegate void Event();
        public delegate void BoolEvent(bool value);
        public event Event ShowReplacementsTabPage;
        public event Event HideReplacementsTabPage;
        public event Event GoToReplacementTagPage;
        public event BoolEvent ShowingBulkTasksChanged;
        /// <summary>
        /// Field initializers run before the constructor body, so the constructor can already read
        /// Softwarekeyboardservice from it.
        /// </summary>
        private readonly App app = (App)Application.Current;
        public TaskListPage()
        {
            InitializeComponent();
            _softwarekeyboardservice = app.Softwarekeyboardservice;
            this.BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";
            vm = new TaskListViewModel();
            vm.ShowingBulkTasksChanged += Vm_ShowingBulkTasksChanged;
            BindingContext = vm;
            vm.TaskSelected += Vm_TaskSelected;
            // Runs on every appearance, including the return from ChildTasksPage, so the list is
            // reloaded each time.
            Appearing += ItemListPage_Appearing;
            searchEntry.Focused += SearchEntry_Focused;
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
            if (_currententry != null)
            {
                // The toggle follows the service's global visibility flag, not the state of this
                // entry.
                if (_softwarekeyboardservice.IsKeyboardVisible)
                {
                    _currententry.HideKeyboard();
                }
                else
                {
                    _currententry.ShowKeyboard();
                }
            }
        }

        /// <summary>
        /// The parent is told the new ShowBulkTasks value before the search, so it hears about the
        /// change even if the search then fails.
        /// </summary>
        private async void Vm_ShowingBulkTasksChanged()
        {
            ShowingBulkTasksChanged?.Invoke(vm.ShowBulkTasks);
            try
            {
                await vm.Search();
                if (vm.ReplacementsNeeded)
                {
                    ShowReplacementsTabPage?.Invoke();
                    // The replacements tab is shown before the prompt, and the answer is awaited
                    // before navigating.
                    if (await DisplayAlert("REPLACEMENTS NEEDED", "Do you want to pull the replacements now?", "YES", "NO"))
                    {
                        GoToReplacementTagPage?.Invoke();
                    }
                }
                else
                {
                    HideReplacementsTabPage?.Invoke();
                }
                FocusTextBox();
            }
            catch (Exception)
            {
                await DisplayAlert("ERROR", "Could not load task list", "OK");
                // The page is popped only after the user closes the alert.
                await Navigation.PopAsync();
            }
        }

        private async void ItemListPage_Appearing(object sender, EventArgs e)
        {
            try
            {
                // The box is focused before the search, so it is ready while the list loads, and
                // again once the search and any prompt finish.
                FocusTextBox();
                await vm.Search();
                if (vm.ReplacementsNeeded)
                {
                    ShowReplacementsTabPage?.Invoke();
                    if (await DisplayAlert("REPLACEMENTS NEEDED", "Do you want to pull the replacements now?", "YES", "NO"))
                    {
                        GoToReplacementTagPage?.Invoke();
                    }
                }
                else
                {
                    HideReplacementsTabPage?.Invoke();
                }
                FocusTextBox();
            }
            catch (Exception)
            {
                await DisplayAlert("ERROR", "Could not load task list", "OK");
                await Navigation.PopAsync();
            }
        }

        private async void Vm_TaskSelected(RALRENOR_Daily_Production_Schedule task)
        {
            ChildTasksViewModel childVm = new ChildTasksViewModel(task);
            ChildTasksPage page = new ChildTasksPage(childVm);
            await Navigation.PushAsync(page);
            // Clearing the selection after the push lets the same task be picked again later.
            vm.SelectedTask = null;
        }

        private async void RefreshToolbarItem_Clicked(object sender, EventArgs e)
        {
            try
            {
                await vm.Search();
                if (vm.ReplacementsNeeded)
                {
                    ShowReplacementsTabPage?.Invoke();
                    if (await DisplayAlert("REPLACEMENTS NEEDED", "Do you want to pull the replacements now?", "YES", "NO"))
                    {
                        GoToReplacementTagPage?.Invoke();
                    }
                }
                else
                {
                    HideReplacementsTabPage?.Invoke();
                }
                FocusTextBox();
            }
            catch (Exception)
            {
                await DisplayAlert("ERROR", "Could not load task list", "OK");
                await Navigation.PopAsync();
            }
        }

        private async void CameraButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Helper.VibrateButtonClick(sender);
                IQrScanningService scanningService = DependencyService.Get<IQrScanningService>();
                string scanResult = await scanningService.ScanAsync();
                // An empty result returns early and leaves the search text untouched.
                if (scanResult == "")
                {
                    return;
                }
                // The match is exact and case-sensitive. With duplicate IDs the first task in
                // vm.Tasks wins, and with no match the selection stays as it was. For example,
                // scanning K123 against tasks K122 and K123 selects K123.
                IEnumerable<RALRENOR_Daily_Production_Schedule> result = vm.Tasks.Where(t => t.TaskID == scanResult);
                if (result.Count() > 0)
                {
                    vm.SelectedTask = result.First();
                }
                // The box is cleared whether or not a task matched.
                searchEntry.Text = "";
                FocusTextBox();
            }
            catch (Exception)
            {

            }
        }

        private void searchEntry_Completed(object sender, EventArgs e)
        {
            try
            {
                string scanResult = searchEntry.Text;
                // Only exactly empty text is ignored. Whitespace-only text goes on, finds no task
                // unless one has that ID, and is then cleared.
                if (scanResult == "")
                {
                    return;
                }
                IEnumerable<RALRENOR_Daily_Production_Schedule> result = vm.Tasks.Where(t => t.TaskID == scanResult);
                if (result.Count() > 0)
                {
                    vm.SelectedTask = result.First();
                }
                searchEntry.Text = "";
                FocusTextBox();
            }
            catch (Exception)
            {

            }
        }
    }
}
