/*
 * Lists production tasks that can be reprinted, sorted by urgency, and lets the user print a task
 * sheet for the one selected on a chosen printer. Search fetches the tasks and groups them by
 * description keywords before storing them in Tasks, whose setter keeps NoItems in step. Selecting
 * a task raises TaskSelected. GetPalletTagsPrintersNames supplies printer names, and
 * PrintTaskSheet sends the printer, the task ID and the uppercased user name taken from the stored
 * login response. Each call clears IsBusy before it throws.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using WelteNor.Models;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.PrintTaskSheet;
using GetPalletTagsPrinters = WelteNor.Models.Data.API.AlmeviaARS.Endpoints.PalletTagsPrinters.GetPalletTagsPrinters;
using WelteNor.Models.Data.API.AlmeviaARS.Tables;
using Xamarin.Forms;
using TasksWeCanReprint = WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.TasksWeCanReprint;

#endregion

namespace WelteNor.ViewModels.SharedPages.Tasks
{
    public class ReprintTaskSheetListViewModel : BaseViewModel
    {
        public delegate void ItemSelectedHandler(RALRENOR_Daily_Production_Schedule Task);

        private List<RALRENOR_Daily_Production_Schedule> tasks;

        private RALRENOR_Daily_Production_Schedule selectedTask;

        private bool noItems;

        public List<RALRENOR_Daily_Production_Schedule> Tasks
        {
            set
            {
                SetProperty(ref tasks, value);

                if (value == null || value.Count == 0)
                    NoItems = true;
                else
                    NoItems = false;
            }
            get => tasks;
        }

        /// <summary>
        /// A null selection, such as one made when the list is reset, raises no TaskSelected.
        /// </summary>
        public RALRENOR_Daily_Production_Schedule SelectedTask
        {
            set
            {
                SetProperty(ref selectedTask, value);

                if (value == null) return;

                TaskSelected?.Invoke(value);
            }
            get => selectedTask;
        }

        public bool NoItems
        {
            set => SetProperty(ref noItems, value);
            get => noItems;
        }

        public event ItemSelectedHandler TaskSelected;

        public async Task Search()
        {
            IsBusy = true;

            // Setting Tasks to null turns NoItems on, so it is switched off right after to hide
            // the empty state while loading.
            Tasks = null;

            NoItems = false;

            var request = new TasksWeCanReprint.Request();

            var response = await Task.Run(() => request.Send());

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
                // The tasks are split into three groups by case-insensitive keywords. Tasks whose
                // description contains RUSH come first, then those with ORDER but no RUSH, then
                // all the rest. The conditions give each task exactly one group, so "Rush order"
                // lands first, "Order 12" second and "Cleanup" third. Each group is sorted by
                // ScheduledDate. A null description makes ToUpper throw, and the catch below turns
                // that into a plain Exception.
                var hhArr = JsonConvert.DeserializeObject<List<RALRENOR_Daily_Production_Schedule>>(response.Content);

                //sorted...

                var rushTasks = hhArr.Where(t => t.TaskDescription.ToUpper().Contains("RUSH"))
                    .OrderBy(t => t.ScheduledDate).ToList();

                var orderTasks = hhArr.Where(t => t.TaskDescription.ToUpper().Contains("ORDER") &&
                                                  !t.TaskDescription.ToUpper().Contains("RUSH"))
                    .OrderBy(t => t.ScheduledDate).ToList();

                var normalOrders = hhArr.Where(t => !t.TaskDescription.ToUpper().Contains("RUSH") &&
                                                    !t.TaskDescription.ToUpper().Contains("ORDER"))
                    .OrderBy(t => t.ScheduledDate).ToList();

                var retLi = new List<RALRENOR_Daily_Production_Schedule>();

                retLi.AddRange(rushTasks);
                retLi.AddRange(orderTasks);
                retLi.AddRange(normalOrders);

                Tasks = retLi;

                if (Tasks == null || Tasks.Count == 0)
                    NoItems = true;
                else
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

        public async Task<List<string>> GetPalletTagsPrintersNames()
        {
            IsBusy = true;

            var request = new GetPalletTagsPrinters.Request();

            var response = await Task.Run(() => request.Send());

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

            var res = JsonConvert.DeserializeObject<List<Pallet_Tags_Printers>>(response.Content);

            IsBusy = false;

            return res.Select(t => t.Printer).ToList();
        }

        /// <summary>
        /// The task ID is passed both in the request body and to Send.
        /// </summary>
        public async Task PrintTaskSheet(string printer, string taskID)
        {
            IsBusy = true;

            var username = ((WelteNor.Models.Authenticate.Response) Application.Current.Properties["loginResponse"]).Username.ToUpper();

            var par = new PrintTaskSheetRequest
            {
                Printer = printer,
                TaskID = taskID,
                Username = username
            };

            var request = new Request(par);

            var response = await Task.Run(() => request.Send(taskID));

            if (response == null)
            {
                IsBusy = false;
                throw new Exception("No response");
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                IsBusy = false;
                throw new Exception("Status code returned was " + response.StatusDescription);
            }

            // An empty body means the sheet was queued; any text returned is thrown as the error
            // message.
            if (response.Content.Length > 0)
            {
                IsBusy = false;
                throw new Exception(response.Content);
            }

            IsBusy = false;
        }
    }
}
