/*
 * Holds the kitting task list for a page. Search asks the server for tasks, with or without bulk
 * ones as ShowBulkTasks says, and fills Tasks and ReplacementsNeeded from the reply. Changing
 * ShowBulkTasks and choosing a task raise plain events for the page to act on. NoItems is
 * recomputed on every assignment to Tasks, so it always matches the list.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.Kitting;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.ViewModels.PackingContentPages.Kitting
{
    /// <summary>
    /// Lists the tasks to kit, with or without those that still have bulk to pull, and says
    /// whether damaged components are waiting to be replaced.
    /// </summary>
    public class TaskListViewModel : BaseViewModel
    {
        private List<RALRENOR_Daily_Production_Schedule> tasks;
        private RALRENOR_Daily_Production_Schedule selectedTask;
        private bool showBulkTasks;
        private bool noItems;
        private bool filtered;
        private bool replacementsNeeded;
        private string searchText;

        /// <summary>
        /// Parameterless callback type used for ShowingBulkTasksChanged.
        /// </summary>
        public delegate void Event();
        public delegate void ItemSelectedHandler(RALRENOR_Daily_Production_Schedule Task);

        public event Event ShowingBulkTasksChanged;
        public event ItemSelectedHandler TaskSelected;

        public List<RALRENOR_Daily_Production_Schedule> Tasks
        {
            get { return tasks; }
            set
            {
                SetProperty(ref tasks, value);
                // Null and an empty list both count as no items. This runs even when SetProperty
                // saw no change.
                NoItems = value == null || value.Count == 0;
            }
        }

        /// <summary>
        /// TaskSelected fires only when the value changes to a non-null task.
        /// </summary>
        public RALRENOR_Daily_Production_Schedule SelectedTask
        {
            get { return selectedTask; }
            set
            {
                // An unchanged value returns early, so choosing the same task twice fires once.
                // Setting null resets the selection without firing, after which the same task can
                // fire again.
                if (!SetProperty(ref selectedTask, value) || value == null) return;
                TaskSelected?.Invoke(value);
            }
        }

        public bool ShowBulkTasks
        {
            get { return showBulkTasks; }
            set
            {
                // The event is raised only on a real change, so setting the same value again
                // raises nothing.
                if (SetProperty(ref showBulkTasks, value)) ShowingBulkTasksChanged?.Invoke();
            }
        }

        public string SearchText
        {
            get { return searchText; }
            set { SetProperty(ref searchText, value); }
        }

        public bool NoItems
        {
            get { return noItems; }
            set { SetProperty(ref noItems, value); }
        }

        public bool Filtered
        {
            get { return filtered; }
            set { SetProperty(ref filtered, value); }
        }

        public bool ReplacementsNeeded
        {
            get { return replacementsNeeded; }
            set { SetProperty(ref replacementsNeeded, value); }
        }

        /// <summary>
        /// Clears the list, then reloads it. Failures throw a bare Exception; IsBusy is cleared on
        /// every path.
        /// </summary>
        public async Task Search()
        {
            ReplacementsNeeded = false;
            Filtered = false;
            IsBusy = true;
            // Clearing Tasks first removes the old list while loading. It also sets NoItems to
            // true, which the next line resets so the empty message stays hidden during the
            // search.
            Tasks = null;
            NoItems = false;
            try
            {
                // The bulk flag is read once, here; changing it while the call runs does not
                // affect this search.
                var request = new Request(ShowBulkTasks);
                var response = await Task.Run(() => request.Send());
                if (response == null || response.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception();
                }

                // If deserialization returns null, the next line throws, and the exception still
                // passes through the finally.
                var result = JsonConvert.DeserializeObject<KittingResponse>(response.Content);
                Tasks = result.Tasks;
                ReplacementsNeeded = result.ReplacementsNeeded;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
