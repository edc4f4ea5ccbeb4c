/*
 * Lists the child tasks of a set of bulk-pull tasks and completes their kits together. The
 * constructor fixes TasksToPullBulk. Search sends that list's distinct task IDs, flattens each
 * returned task's ChildTasks into Tasks, stamps each child with its parent's description and
 * reports whether any child still needs kitting. Picking a row raises TaskSelected only for a
 * child with a bin that has stock. KitComplete posts one kit-complete call per distinct task ID
 * with the scanned bin and raises ClearMultiTaskList only if every call succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.Tasks;
using Newtonsoft.Json;
using KitCompleteRequest = WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.KitComplete.KitCompleteRequest;

namespace WelteNor.ViewModels.PackingContentPages.Kitting
{
    public class MultiTaskChildTasksViewModel : BaseViewModel
    {
        public delegate void ItemSelectedHandler(RALRENOR_Daily_Production_Schedule Task);
        public event ItemSelectedHandler TaskSelected;
        public delegate void EmptyHandler();
        public event EmptyHandler NoMoreBulkToPull;
        public event EmptyHandler ClearMultiTaskList;

        List<RALRENOR_Daily_Production_Schedule> tasks;
        /// <summary>
        /// Setting the list also keeps NoItems in step: null or an empty list sets it true, and any
        /// other list sets it false.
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
                    return;
                }
                NoItems = false;
            }
        }

        RALRENOR_Daily_Production_Schedule selectedTask;
        public RALRENOR_Daily_Production_Schedule SelectedTask
        {
            get => selectedTask; set
            {
                SetProperty(ref selectedTask, value);
                if (value == null) return;

                // A child with no bin holding available inventory raises nothing, since there is
                // no bin to pull it from.
                if ((value.FirstBinWithAvailableInventory != null) && (value.FirstBinWithAvailableInventory.Length > 0))
                    TaskSelected?.Invoke(value);
                // Resetting to null re-enters this setter, which stops at the null check, so the
                // selection clears after each pick and TaskSelected is not raised a second time.
                SelectedTask = null;
            }
        }

        public string BulkItemToPullOtherTasks { get; set; }

        public MultiTaskChildTasksViewModel(List<RALRENOR_Daily_Production_Schedule> tasks)
        {
            TasksToPullBulk = tasks;
        }

        bool noItems = false;
        public bool NoItems { get => noItems; set => SetProperty(ref noItems, value); }

        #region list
        public List<RALRENOR_Daily_Production_Schedule> TasksToPullBulk { get; }
        #endregion

        public void ClearMultiTaskListTrigger()
        {
            ClearMultiTaskList?.Invoke();
        }

        public async Task<bool> Search()
        {
            IsBusy = true;
            Tasks = null;
            NoItems = false;

            // Distinct sends each task ID once, even when several bulk entries share it.
            var req = new Request(TasksToPullBulk.Select(t => t.TaskID).Distinct().ToList());
            var response = await Task.Run(() => req.Send());

            // A missing or non-OK response clears IsBusy and throws, so callers must catch; Tasks
            // stays null in that case.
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
                List<RALRENOR_Daily_Production_Schedule> tasks = JsonConvert.DeserializeObject<List<RALRENOR_Daily_Production_Schedule>>(response.Content);

                List<RALRENOR_Daily_Production_Schedule> childTasks = new List<RALRENOR_Daily_Production_Schedule>();
                foreach (RALRENOR_Daily_Production_Schedule t in tasks)
                {
                    // Children from every parent are merged into one flat list, and each child is
                    // given its parent's description.
                    childTasks.AddRange(t.ChildTasks.ToList());
                    foreach (RALRENOR_Daily_Production_Schedule c in t.ChildTasks)
                        c.ParentTaskDescription = t.TaskDescription;
                }

                // KitComplete false sorts before true, so open kits come first, then by
                // BinRanking, then by bin. A null bin is read as "zzzz", so for example "A01"
                // sorts before a null bin.
                Tasks = childTasks
                    .OrderBy(c => c.KitComplete)
                    .ThenBy(c => c.BinRanking)
                    .ThenBy(c => c.FirstBinWithAvailableInventory ?? "zzzz")
                    .ToList();

                if (Tasks == null || Tasks.Count == 0)
                    NoItems = true;
                else
                    NoItems = false;

                // Returns false only when there are children and all of them are kit complete; an
                // empty result returns true.
                if ((Tasks != null) && (Tasks.Count > 0))
                    if (Tasks.Where(t => t.KitComplete == false).Count() == 0)
                        return false;

                return true;
            }
            catch (Exception e)
            {
                // Any parse failure, such as a null ChildTasks, is rethrown as a plain Exception
                // after IsBusy is cleared.
                IsBusy = false;
                throw new Exception();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Marks the kit of every listed task complete in the scanned bin, as the single-task page
        /// does for one task, then clears the multiple tasks list.
        /// </summary>
        public async Task KitComplete(string bin)
        {
            IsBusy = true;
            try
            {
                // The login response stored under "loginResponse" supplies the user name,
                // upper-cased before it is put on every request.
                var username = ((Models.Authenticate.Response)Xamarin.Forms.Application.Current.Properties["loginResponse"]).Username.ToUpper();
                foreach (var taskID in TasksToPullBulk.Select(t => t.TaskID).Distinct())
                {
                    var request = new WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.KitComplete.Request(new KitCompleteRequest { TaskID = taskID, Username = username, Bin = bin });
                    var response = await Task.Run(() => request.Send(taskID));
                    // A null response, a non-OK status or any non-empty body throws
                    // KitCompleteException and stops the loop; requests already sent for earlier
                    // task IDs are not undone here.
                    if (response == null)
                        throw new KitCompleteException("No response");
                    if (response.StatusCode != HttpStatusCode.OK)
                        throw new KitCompleteException("Status code returned was " + response.StatusDescription);
                    if (response.Content.Length > 0)
                        throw new KitCompleteException(response.Content);
                }
            }
            finally
            {
                IsBusy = false;
            }
            // This call sits after the finally block, so the list is cleared only when every task
            // ID succeeded; an exception skips it.
            ClearMultiTaskListTrigger();
        }
    }
}
