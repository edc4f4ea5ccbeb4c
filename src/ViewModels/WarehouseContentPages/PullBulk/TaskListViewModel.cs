/*
 * Loads the pull-bulk task list from the schedule service and orders it for display, with rush
 * tasks first. The Tasks setter keeps NoItems in step with the list, and SelectedTask raises
 * TaskSelected for each non-null selection. Search reports every failure as a bare Exception after
 * clearing IsBusy, so callers must catch it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.ViewModels.WarehouseContentPages.PullBulk
{
    public class TaskListViewModel : BaseViewModel
    {
        #region Variables
        private List<RALRENOR_Daily_Production_Schedule> tasks;
        private RALRENOR_Daily_Production_Schedule selectedTask;
        private bool noItems;
        private bool filtered;
        #endregion

        #region Properties
        /// <summary>
        /// Assigning null or an empty list sets NoItems to true; anything else sets it to false.
        /// </summary>
        public List<RALRENOR_Daily_Production_Schedule> Tasks
        {
            get { return tasks; }
            set
            {
                SetProperty(ref tasks, value);

                if (value == null || value.Count == 0)
                {
                    NoItems = true;
                }
                else
                {
                    NoItems = false;
                }
            }
        }
        /// <summary>
        /// A null assignment, such as clearing the list selection, updates the field without
        /// raising TaskSelected.
        /// </summary>
        public RALRENOR_Daily_Production_Schedule SelectedTask
        {
            get { return selectedTask; }
            set
            {
                SetProperty(ref selectedTask, value);

                if (value == null)
                {
                    return;
                }

                TaskSelected?.Invoke(value);
            }
        }
        public bool NoItems
        {
            get { return noItems; }
            set
            {
                SetProperty(ref noItems, value);
            }
        }
        public bool Filtered
        {
            get { return filtered; }
            set
            {
                SetProperty(ref filtered, value);
            }
        }
        #endregion

        #region Events
        public delegate void ItemSelectedHandler(RALRENOR_Daily_Production_Schedule Task);
        public event ItemSelectedHandler TaskSelected;
        #endregion

        /// <summary>
        /// Resets Filtered and clears the list before loading. Assigning null to Tasks turns
        /// NoItems on, so the next line turns it off again to hide the empty message while the
        /// request runs.
        /// </summary>
        public async Task Search()
        {
            Filtered = false;
            IsBusy = true;
            Tasks = null;
            NoItems = false;

            var req = new WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.PullBulk.Request();

            // In this class Task resolves to System.Threading.Tasks.Task, so the request runs on a
            // worker thread.
            var response = await Task.Run(() => (req.Send()));

            if (response == null)
            {
                IsBusy = false;
                throw new Exception();
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                IsBusy = false;
                throw new Exception();
            }

            try
            {
                // A null result makes the Where calls below throw, and the catch turns that into
                // the generic failure.
                var tasks = Newtonsoft.Json.JsonConvert.DeserializeObject<List<RALRENOR_Daily_Production_Schedule>>(response.Content);

                // Tasks are grouped as RUSH, then ORDER, then everything else, each group by
                // scheduled date. A description holding both words is listed with RUSH. A null
                // description throws and the search fails.
                var rushTasks = tasks.Where(t => t.TaskDescription.ToUpper().Contains("RUSH")).OrderBy(t => t.ScheduledDate).ToList();
                var orderTasks = tasks.Where(t => t.TaskDescription.ToUpper().Contains("ORDER") && !t.TaskDescription.ToUpper().Contains("RUSH")).OrderBy(t => t.ScheduledDate).ToList();
                var normalTasks = tasks.Where(t => (!t.TaskDescription.ToUpper().Contains("RUSH") && 
                                                   !t.TaskDescription.ToUpper().Contains("ORDER"))).OrderBy(t => t.ScheduledDate).ToList();

                // For example, "Rush order" goes only to the first group, "Order 12" to the second
                // and "Restock" to the third. Matching is case-insensitive through ToUpper.
                List<RALRENOR_Daily_Production_Schedule> sortedList = new List<RALRENOR_Daily_Production_Schedule>();

                sortedList.AddRange(rushTasks);
                sortedList.AddRange(orderTasks);
                sortedList.AddRange(normalTasks);

                // Assigning Tasks sets NoItems through the setter; the check below sets it to the
                // same value.
                Tasks = sortedList;

                if (Tasks == null || Tasks.Count == 0)
                {
                    NoItems = true;
                }
                else
                {
                    NoItems = false;
                }
            }
            catch (Exception)
            {
                IsBusy = false;
                // Any parse or sorting failure surfaces as a plain Exception, and the finally
                // still clears IsBusy.
                throw new Exception();
            }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
