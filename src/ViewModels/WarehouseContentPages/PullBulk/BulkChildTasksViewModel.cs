/*
 * Loads the child tasks of one production-schedule task, keeps only those whose InvPostingGroup
 * equals one of two fixed codes, and exposes them to a list that raises TaskSelected when a row
 * with a nonempty FirstBinWithAvailableInventory is chosen. Search must run first. It fills Tasks,
 * which also drives NoItems, and tells the caller whether any listed child still has KitComplete
 * false. BulkCompletelyPulled then sends a print request and a header-creation request for the
 * parent task, in that order, and records the item number of a sole listed child. Each request
 * runs on a background thread and toggles IsBusy, and failures reach the caller as exceptions.
 */
using System;
using System.Collections.Generic;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.PrintTaskSheet;
using Xamarin.Forms;
using WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.Task;
using Newtonsoft.Json;
using System.Linq;
using WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.CreateHeader;
using System.Threading.Tasks;

namespace WelteNor.ViewModels.WarehouseContentPages.PullBulk
{
    public class BulkChildTasksViewModel : BaseViewModel
    {
        #region PROPERTIES

        private bool noItems;
        public bool NoItems
        {
            get { return noItems; }
            set
            {
                SetProperty(ref noItems, value);
            }
        }

        /// <summary>
        /// Parent task passed to the constructor; its TaskID keys every request sent here.
        /// </summary>
        public RALRENOR_Daily_Production_Schedule TaskToPullBulk { get; }

        private List<RALRENOR_Daily_Production_Schedule> tasks;
        public List<RALRENOR_Daily_Production_Schedule> Tasks
        {
            get { return tasks; }
            set
            {
                // NoItems is derived here: true for a null or empty list, false otherwise, so it
                // always matches whatever list is assigned.
                SetProperty(ref tasks, value);

                if (value != null)
                {
                    if (value.Count > 0)
                    {
                        NoItems = false;
                        return;
                    }
                }

                NoItems = true;
            }
        }

        private RALRENOR_Daily_Production_Schedule selectedTask;
        public RALRENOR_Daily_Production_Schedule SelectedTask
        {
            get { return selectedTask; }
            set
            {
                // The selection is stored first, so the bound list sees it before the event fires.
                SetProperty(ref selectedTask, value);

                if (value != null)
                {
                    if (value.FirstBinWithAvailableInventory != null)
                    {
                        if (value.FirstBinWithAvailableInventory.Length > 0)
                        {
                            // Only rows with a nonempty FirstBinWithAvailableInventory are
                            // reported; other taps are dropped silently.
                            TaskSelected?.Invoke(value);
                        }
                    }

                    // Resetting to null lets the same row be tapped again. The nested set receives
                    // null and skips this block, so the recursion stops after one level.
                    SelectedTask = null;
                }
            }
        }

        /// <summary>
        /// Written by GetOtherTasksForSameBulk at the end of BulkCompletelyPulled. It holds an item
        /// number only when exactly one child task was listed.
        /// </summary>
        public string BulkItemToPullOtherTasks { get; set; }

        #endregion

        #region MVVM ACTIONS

        public delegate void ItemSelectedHandler(RALRENOR_Daily_Production_Schedule Task);
        public event ItemSelectedHandler TaskSelected;

        public delegate void EmptyHandler();
        public event EmptyHandler NoMoreBulkToPull;

        #endregion

        #region CONSTRUCTOR

        public BulkChildTasksViewModel(RALRENOR_Daily_Production_Schedule task)
        {
            TaskToPullBulk = task;
        }

        #endregion

        #region RETRIEVE TASKS

        /// <summary>
        /// Returns false only when the filtered list has entries and every one is KitComplete. It
        /// returns true when any entry is incomplete or the list is empty. Three complete children
        /// give false, and one incomplete child among three gives true. A null response, a non-OK
        /// status or a parse error throws a plain Exception.
        /// </summary>
        public async Task<bool> Search()
        {
            IsBusy = true;

            // Assigning null makes the setter set NoItems true. The next line reverses that, so
            // the empty state is not shown while loading.
            Tasks = null;
            NoItems = false;

            WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.Task.Request request = new WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.Task.Request();

            RestSharp.IRestResponse response = await Task.Run(() => { return request.Send(TaskToPullBulk.TaskID); });

            if (response == null)
            {
                IsBusy = false;
                throw new Exception();
            }
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                IsBusy = false;
                throw new Exception();
            }

            try
            {
                // The response is read as a list whose first element is the parent carrying
                // ChildTasks. An empty list makes First() throw, which ends in the catch below.
                List<RALRENOR_Daily_Production_Schedule> childTasks = JsonConvert.DeserializeObject<List<RALRENOR_Daily_Production_Schedule>>(response.Content);

                // The match is exact and case-sensitive against the two posting-group codes.
                // Children with any other group are excluded.
                List<RALRENOR_Daily_Production_Schedule> childTasksWithoutBulkAlready = (from child in childTasks.First().ChildTasks
                                                                                    where child.InvPostingGroup == "LCFGRM" || child.InvPostingGroup == "LCFGRMILG"
                                                                                    select child).ToList();

                foreach (RALRENOR_Daily_Production_Schedule child in childTasksWithoutBulkAlready)
                {
                    // Each kept child gets the parent's description so rows can show it without
                    // the parent object.
                    child.ParentTaskDescription = childTasks.First().TaskDescription;
                }

                Tasks = childTasksWithoutBulkAlready;

                if (Tasks == null)
                {
                    NoItems = true;
                }
                else if(Tasks.Count == 0)
                {
                    NoItems = true;
                }
                else
                {
                    NoItems = false;
                }

                if (Tasks != null && Tasks.Count > 0)
                {
                    // Counts the children that still have KitComplete false. A count of zero means
                    // every listed child is complete.
                    if ((from t in Tasks
                         where t.KitComplete == false
                         select t).Count() == 0)
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                // The original exception is replaced by a plain one. The finally block still
                // clears IsBusy.
                throw new Exception();
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion

        #region BULK COMPLETELY PULLED

        /// <summary>
        /// The order is fixed: the header is created only after printing succeeds. If either step
        /// throws, BulkItemToPullOtherTasks keeps its previous value.
        /// </summary>
        public async Task BulkCompletelyPulled()
        {
            await PrintTaskSheet();
            await CreateHeader();
            BulkItemToPullOtherTasks = GetOtherTasksForSameBulk();
        }

        private async Task PrintTaskSheet()
        {
            IsBusy = true;

            // Reads the login result stored under "loginResponse" in the application properties.
            // The indexer throws if that key is absent.
            Models.Authenticate.Response loginResponse = (Models.Authenticate.Response)Xamarin.Forms.Application.Current.Properties["loginResponse"];

            PrintTaskSheetRequest printTaskSheetRequest = new PrintTaskSheetRequest()
            {
                Printer = "",
                TaskID = TaskToPullBulk.TaskID,
                Username = loginResponse.Username.ToUpper()
            };

            WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.PrintTaskSheet.Request request = new WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.PrintTaskSheet.Request(printTaskSheetRequest);

            // Sent on the thread pool. A null response or any non-OK status raises
            // PrintTaskSheetException carrying the reason.
            RestSharp.IRestResponse response = await Task.Run(() => { return request.Send(TaskToPullBulk.TaskID); });

            if (response == null)
            {
                IsBusy = false;
                throw new PrintTaskSheetException("No repsonse");
            }
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                IsBusy = false;
                throw new PrintTaskSheetException("Status code returned was " + response.StatusDescription);
            }
            IsBusy = false;
        }

        //POST CREATE HEADER REQUEST
        private async Task CreateHeader()
        {
            // Same pattern as PrintTaskSheet, but sends TaskID and the upper-cased username, and
            // reports failures as CreateHeaderException.
            IsBusy = true;

            Models.Authenticate.Response loginResponse = (Models.Authenticate.Response)Xamarin.Forms.Application.Current.Properties["loginResponse"];

            CreateTaskHeaderRequest createTaskHeaderRequest = new CreateTaskHeaderRequest()
            {
                TaskID = TaskToPullBulk.TaskID,
                Username = loginResponse.Username.ToUpper()
            };

            WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.CreateHeader.Request request = new WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.CreateHeader.Request(createTaskHeaderRequest);

            // TaskID is passed both in the request body object and to Send.
            RestSharp.IRestResponse response = await Task.Run(() => { return request.Send(TaskToPullBulk.TaskID); });

            if (response == null)
            {
                IsBusy = false;
                throw new CreateHeaderException("No repsonse");
            }
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                IsBusy = false;
                throw new CreateHeaderException("Status code returned was " + response.StatusDescription);
            }
            IsBusy = false;
        }

        //RETURN THE BULK ITEM IF THERE IS ONE TO PULL
        private string GetOtherTasksForSameBulk()
        {
            // Returns the ItemNo of the only listed task when Tasks holds exactly one entry. It
            // returns null for a null list, zero entries or several entries.
            try
            {
                if (Tasks != null)
                {
                    if (Tasks.Count == 1)
                    {
                        return Tasks.First().ItemNo;
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion
    }
}
