/*
 * Loads the damaged-packaging log entries that the GetNotReplaced endpoint returns and orders them
 * by RecordID for a list page. Search resets the flags and the list, then fills Tasks, whose
 * setter keeps NoItems in step. Selecting a row raises TaskSelected with that entry.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.Tasks;
using Newtonsoft.Json;
using WelteNor.Models.Data.API.AlmeviaARS.Tables;
using System.Linq;

namespace WelteNor.ViewModels.PackingContentPages.Kitting
{
    public class ReplacementsListViewModel : BaseViewModel
    {
        public delegate void ItemSelectedHandler(Packaging_Damaged_Log Task);
        public event ItemSelectedHandler TaskSelected;

        List<Packaging_Damaged_Log> tasks;
        /// <summary>
        /// Null or an empty list sets NoItems true, and any other list sets it false.
        /// </summary>
        public List<Packaging_Damaged_Log> Tasks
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

        Packaging_Damaged_Log selectedTask;
        public Packaging_Damaged_Log SelectedTask
        {
            // The selection is not cleared afterwards. TaskSelected fires for each non-null value
            // assigned.
            get => selectedTask; set
            {
                SetProperty(ref selectedTask, value);
                if (value == null) return;
                TaskSelected?.Invoke(value);
            }
        }

        bool noItems = false;
        public bool NoItems { get => noItems; set => SetProperty(ref noItems, value); }

        bool filtered = false;
        public bool Filtered { get => filtered; set => SetProperty(ref filtered, value); }

        bool replacementsNeeded = false;
        public bool ReplacementsNeeded { get => replacementsNeeded; set => SetProperty(ref replacementsNeeded, value); }

        public async Task Search()
        {
            // Tasks = null sets NoItems true through the setter, and the next lines set it back to
            // false, so no empty message shows while loading.
            ReplacementsNeeded = false;
            Filtered = false;
            IsBusy = true;
            Tasks = null;
            NoItems = false;

            var req = new Models.Data.API.AlmeviaARS.Endpoints.PackagingDamagedLog.GetNotReplaced.Request();
            var response = await Task.Run(() => req.Send());

            // A null or non-OK response clears IsBusy and throws a plain Exception, leaving Tasks
            // null and NoItems false.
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
                List<Packaging_Damaged_Log> tasks = JsonConvert.DeserializeObject<List<Packaging_Damaged_Log>>(response.Content);

                // A null body makes OrderBy throw, and the catch turns that into a plain
                // Exception.
                Tasks = tasks.OrderBy(r => r.RecordID).ToList();

                // The early return for an empty list still reaches the finally, which clears
                // IsBusy.
                if (Tasks == null || Tasks.Count == 0)
                {
                    NoItems = true;
                    return;
                }
                NoItems = false;
            }
            catch (Exception e)
            {
                IsBusy = false;
                throw new Exception();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
