/*
 * Loads the child tasks of one parent production-schedule task and records kit completion for that
 * parent against a bin. The parent task is fixed at construction, and its TaskID drives both the
 * child search and the kit-complete request. Search fills Tasks, whose setter keeps NoItems in
 * step, and the page learns of a chosen child through TaskSelected. Both network methods raise
 * IsBusy while they run and throw on a missing or non-OK response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using WelteNor.Models.Authenticate;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.KitComplete;
using Xamarin.Forms;

namespace WelteNor.ViewModels.PackingContentPages.Kitting
{
    public class ChildTasksViewModel : BaseViewModel
    {
        private List<RALRENOR_Daily_Production_Schedule> tasks;
        private RALRENOR_Daily_Production_Schedule selectedTask;
        private bool noItems;

        public delegate void ItemSelectedHandler(RALRENOR_Daily_Production_Schedule Task);

        /// <summary>
        /// Raised only for a child whose FirstBinWithAvailableInventory is non-empty.
        /// </summary>
        public event ItemSelectedHandler TaskSelected;

        public delegate void EmptyHandler();

        public event EmptyHandler NoMoreBulkToPull;

        public List<RALRENOR_Daily_Production_Schedule> Tasks
        {
            get { return tasks; }
            // A null or empty list sets NoItems to true, and any other list sets it to false.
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

        public RALRENOR_Daily_Production_Schedule SelectedTask
        {
            get { return selectedTask; }
            set
            {
                SetProperty(ref selectedTask, value);
                // A null value ends here, so the reset below re-enters this setter once and stops.
                if (value == null) return;
                // A child with no bin holding stock is selected and then cleared without raising
                // TaskSelected.
                if (value.FirstBinWithAvailableInventory != null && value.FirstBinWithAvailableInventory.Length > 0)
                {
                    TaskSelected?.Invoke(value);
                }

                // Clearing the selection after each pick means the property never keeps a value
                // between taps.
                SelectedTask = null;
            }
        }

        public string BulkItemToPullOtherTasks { get; set; }

        public ChildTasksViewModel(RALRENOR_Daily_Production_Schedule task)
        {
            TaskToPullBulk = task;
        }

        public bool NoItems
        {
            get { return noItems; }
            set { SetProperty(ref noItems, value); }
        }

        public RALRENOR_Daily_Production_Schedule TaskToPullBulk { get; }

        /// <summary>
        /// Returns false only when children were found and every one has KitComplete set; an empty
        /// child list returns true. For example, three children with two complete return true, and
        /// three complete children return false.
        /// </summary>
        public async Task<bool> Search()
        {
            IsBusy = true;
            Tasks = null;
            NoItems = false;
            var request = new WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.Task.Request();
            // The HTTP call runs on a pool thread, and the await resumes here before any property
            // is set.
            var response = await Task.Run(() => request.Send(TaskToPullBulk.TaskID));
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
                // The response is a list whose first entry is the parent; an empty list makes
                // First throw, and the catch turns that into a plain Exception.
                var temp = (JsonConvert.DeserializeObject<List<RALRENOR_Daily_Production_Schedule>>(response.Content));
                var tasks = temp.First().ChildTasks.ToList();
                foreach (var task in tasks)
                {
                    // Each child is stamped with the parent's TaskDescription.
                    task.ParentTaskDescription = temp.First().TaskDescription;
                }

                Tasks = tasks;

                if (Tasks == null || Tasks.Count == 0)
                {
                    NoItems = true;
                }
                else
                {
                    NoItems = false;
                }

                if (Tasks != null && Tasks.Count > 0)
                {
                    var tasksNotKitted = Tasks.Where(t => !t.KitComplete).Count();
                    if (tasksNotKitted == 0) return false;
                }

                return true;
            }
            catch (Exception)
            {
                IsBusy = false;
                throw new Exception();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sends a kit-complete for the parent task with the caller's bin and the logged-in user's
        /// name in upper case. Success is an OK status with an empty body; any body text is treated
        /// as an error message and thrown as KitCompleteException.
        /// </summary>
        public async Task KitComplete(string bin)
        {
            IsBusy = true;
            // Requires a login Response stored under loginResponse in the application properties;
            // without it the lookup throws.
            var username = ((Response) Xamarin.Forms.Application.Current.Properties["loginResponse"]).Username.ToUpper();
            var request0 = new KitCompleteRequest {TaskID = TaskToPullBulk.TaskID, Username = username, Bin = bin};
            var request = new WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.KitComplete.Request(request0);
            var response = await Task.Run(() => request.Send(TaskToPullBulk.TaskID));
            if (response == null)
            {
                IsBusy = false;
                throw new KitCompleteException("No response");
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                IsBusy = false;
                throw new KitCompleteException("Status code returned was " + response.StatusDescription);
            }

            if (response.Content.Length > 0)
            {
                IsBusy = false;
                throw new KitCompleteException(response.Content);
            }

            IsBusy = false;
        }
    }
}
