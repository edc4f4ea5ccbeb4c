/*
 * Drives a screen that pulls stock for one production-schedule task, built either from a schedule
 * row or from a damaged-packaging log entry mapped onto a schedule row. Search looks up the text
 * in SearchText by cross-reference and compares the hits with Task.ItemNo. Kit or Replacement then
 * moves the chosen quantity from the task's first available bin to the RAWPRDFLR bin at YORK.
 * PrintTaskSheet, CreateHeader, KitComplete and MoveKit are follow-up calls keyed by a task ID.
 * Every method except LoadItemAsync raises IsBusy while its request runs, and the posting calls
 * take the username from the login response stored in the application properties.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using WelteNor.Models.Authenticate;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.KitComplete;
using WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.KitTask;
using WelteNor.Models.Data.API.AlmeviaARS.Endpoints.PackagingDamagedLog.Replace;
using WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.CreateHeader;
using WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.PrintTaskSheet;
using WelteNor.ViewModels.PackingContentPages.MoveKit;
using WelteNor.Models.Data.API.AlmeviaARS.Endpoints.PackagingTaskHeader.Move;
using WelteNor.Models.Data.API.AlmeviaARS.Tables;

namespace WelteNor.ViewModels.WarehouseContentPages.PullBulk
{
    public class PullBulkViewModel : BaseViewModel
    {
        #region Variables
        /// <summary>
        /// Backing field for Item, filled by LoadItemAsync with the first lookup hit for
        /// Task.ItemNo.
        /// </summary>
        private Item item;
        private bool binValidated = false;
        /// <summary>
        /// Search clears this to null first, and sets it only when the lookup returns a list in
        /// which no entry matches Task.ItemNo.
        /// </summary>
        private List<Item> matchingItems;
        #endregion

        #region Properties
        public RALRENOR_Daily_Production_Schedule Task { get; set; }
        public Packaging_Damaged_Log DamagedLog { get; set; }
        public bool LastBulkChildTask { get; set; }
        public bool LastChildTask { get; set; }
        public bool LastMultiTask { get; set; }
        public List<string> MultiTaskParentTaskNumbers { get; set; }
        public CallingPage CallingPage { get; set; }


        public string CameraIcon
        {
            get
            {
                return "\uF030";
            }
        }
        public Item Item
        {
            get { return item; }
            set
            {
                SetProperty(ref item, value);
            }
        }
        public string SearchText
        {
            get { return searchText; }
            set
            {
                SetProperty(ref searchText, value);
            }
        }
        public string BinText
        {
            get { return binText; }
            set
            {
                SetProperty(ref binText, value);
            }
        }
        public bool BinNull
        {
            get { return binNull; }
            set
            {
                SetProperty(ref binNull, value);
            }
        }
        public bool BinValidated
        {
            get { return binValidated; }
            set
            {
                SetProperty(ref binValidated, value);
            }
        }
        public List<Item> MatchingItems
        {
            get { return matchingItems; }
            set
            {
                SetProperty(ref matchingItems, value);
            }
        }
        #endregion

        #region Events
        public delegate void EmptyHandler();
        /// <summary>
        /// Raised through ClearMultiTaskListTrigger; with no subscriber the null-conditional call
        /// does nothing.
        /// </summary>
        public event EmptyHandler ClearMultiTaskList;
        #endregion

        #region Triggers
        public void ClearMultiTaskListTrigger()
        {
            ClearMultiTaskList?.Invoke();
        }
        #endregion

        /// <summary>
        /// The text fields start empty rather than null, so bound entries and the lookup request
        /// never start from null.
        /// </summary>
        private string searchText = "";
        private string binText = "";
        /// <summary>
        /// BinNull starts true, before any bin has been entered.
        /// </summary>
        private bool binNull = true;

        /// <summary>
        /// The schedule row is used as it is, so TaskID, Description and ReferencedTaskID all come
        /// from the row.
        /// </summary>
        public PullBulkViewModel(RALRENOR_Daily_Production_Schedule task, bool lastBulkChildTask, bool lastChildTask, CallingPage callingPage)
        {
            Task = task;
            LastBulkChildTask = lastBulkChildTask;
            LastChildTask = lastChildTask;
            CallingPage = callingPage;
        }

        /// <summary>
        /// Maps the damaged log onto a schedule row so the shared methods can read item, bin and
        /// quantities from Task. ReferencedTaskID comes from the log's TaskID and QtyKitted from
        /// Quantity_Replaced; TaskID and Description are not set.
        /// </summary>
        public PullBulkViewModel(Packaging_Damaged_Log damagedLog, bool lastBulkChildTask, bool lastChildTask, CallingPage callingPage)
        {
            DamagedLog = damagedLog;
            LastBulkChildTask = lastBulkChildTask;
            LastChildTask = lastChildTask;
            CallingPage = callingPage;

            Task = new RALRENOR_Daily_Production_Schedule
            {
                ReferencedTaskID = DamagedLog.TaskID,
                FirstBinWithAvailableInventory = DamagedLog.FirstBinWithAvailableInventory,
                AvailableInFirstBin = DamagedLog.AvailableInFirstBin,
                ItemNo = DamagedLog.ItemNo,
                QtyScheduled = DamagedLog.Quantity,
                QtyKitted = DamagedLog.Quantity_Replaced,
                InvPostingGroup = ""
            };
        }

        /// <summary>
        /// Sends the cross-reference lookup for Task.ItemNo on the calling thread and keeps the
        /// first result in Item. It does not check the status code. A null or empty list leaves
        /// Item unchanged, and any exception, including a deserialisation failure, is swallowed.
        /// </summary>
        public async Task LoadItemAsync()
        {
            try
            {
                var req = new WelteNor.Models.Data.API.Navision.SelvaRen.Items.ByCrossReference.Request(Task.ItemNo);

                var response = req.Send();
                var items = JsonConvert.DeserializeObject<List<Item>>(response.Content);

                if (items != null)
                {
                    if (items.Count > 0)
                    {
                        Item = items.First();
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs the lookup on a worker thread and maps it to a result. CorrectItem means any
        /// returned item's No equals Task.ItemNo. IncorrectItem means the list came back without a
        /// match, and an empty list also lands here with MatchingItems set to it. Error covers a
        /// null response, a non-200 status, a null list and a deserialisation failure.
        /// </summary>
        public async Task<SearchResult> Search()
        {
            IsBusy = true;
            MatchingItems = null;

            var req = new WelteNor.Models.Data.API.Navision.SelvaRen.Items.ByCrossReference.Request(SearchText);

            // The request has already captured the text, so clearing it here resets the entry for
            // the next scan on every outcome, including errors.
            SearchText = "";

            var response = await System.Threading.Tasks.Task.Run(() => (req.Send()));

            if (response == null)
            {
                IsBusy = false;
                return SearchResult.Error;
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                IsBusy = false;
                return SearchResult.Error;
            }

            try
            {
                var items = JsonConvert.DeserializeObject<List<Item>>(response.Content);

                if (items != null)
                {
                    // Only item numbers are compared, so one matching entry among several hits is
                    // enough for CorrectItem.
                    if (items.Where(i => i.No == Task.ItemNo).Count() > 0)
                    {
                        return SearchResult.CorrectItem;
                    }

                    MatchingItems = items;

                    return SearchResult.IncorrectItem;
                }

                return SearchResult.Error;
            }
            catch (Exception)
            {
                IsBusy = false;
                return SearchResult.Error;
            }
            finally
            {
                // The finally clears IsBusy on every path through the try, including the early
                // returns inside it.
                IsBusy = false;
            }
        }
        /// <summary>
        /// Records a picking exclusion for this user, the task's ReferencedTaskID, the item,
        /// location YORK and the first bin with inventory. It returns true only on 201 Created; a
        /// null response or any other status returns false. Unlike the other calls, it sends the
        /// username without upper-casing it.
        /// </summary>
        public async Task<bool> NotInBin()
        {
            IsBusy = true;

            var req = new WelteNor.Models.Data.API.AlmeviaARS.Endpoints.ShippingPickingExclusions.CreateExclusion.Request(new Shipping_Picking_Exclusions(((Response)Xamarin.Forms.Application.Current.Properties["loginResponse"]).Username, Task.ReferencedTaskID, Task.ItemNo, "YORK", Task.FirstBinWithAvailableInventory));

            var response = await System.Threading.Tasks.Task.Run(() => (req.Send()));

            if (response == null)
            {
                IsBusy = false;
                return false;
            }

            if (response.StatusCode != HttpStatusCode.Created)
            {
                IsBusy = false;
                return false;
            }

            IsBusy = false;
            return true;
        }
        /// <summary>
        /// Posts a kit move of quantity from FirstBinWithAvailableInventory to RAWPRDFLR at YORK,
        /// tied to the scanned bulk barcode and sent under Task.TaskID. It returns the response
        /// body on a 200, or an empty string if the body is null. With no response it returns "No
        /// Response", and on any other status it returns the status description. Callers must
        /// therefore inspect the string; nothing is thrown.
        /// </summary>
        public async Task<string> Kit(string bulkBarcode, decimal quantity)
        {
            IsBusy = true;

            // The same upper-cased name goes into both Username and Reason. The Reason is
            // "WAREHOUSE PULLBULK", the TaskID, the name, an underscore and a 16-digit local
            // timestamp down to hundredths of a second.
            var username = ((Response)Xamarin.Forms.Application.Current.Properties["loginResponse"]).Username.ToUpper();

            var req = new WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.KitTask.Request(new TaskKitRequest
            {
                BulkBarcode = bulkBarcode,
                Description = Task.Description,
                FromBin = Task.FirstBinWithAvailableInventory,
                FromLocation = "YORK",
                ItemNo = Task.ItemNo,
                Quantity = quantity,
                Reason = "WAREHOUSE PULLBULK " + Task.TaskID + " " + username + "_" + DateTime.Now.ToString("yyyyMMddHHmmssff"),
                TaskID = Task.TaskID,
                ToBin = "RAWPRDFLR",
                ToLocation = "YORK",
                UnitOfMeasure = "EACH",
                Username = username
            });

            var response = await System.Threading.Tasks.Task.Run(() => (req.Send(Task.TaskID)));

            if (response == null)
            {
                IsBusy = false;
                return "No Response";
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                IsBusy = false;
                return response.StatusDescription;
            }

            // Only reading Content sits inside the try; the finally still clears IsBusy after the
            // body is returned.
            try
            {
                return response.Content ?? "";
            }
            catch (Exception)
            {
                IsBusy = false;
                return "Unknown error";
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Mirrors Kit for a damaged-log replacement: it is keyed by DamagedLog.RecordID, sends the
        /// item number as Description, and builds its Reason from "PACKING REPLACE" and
        /// ReferencedTaskID. On a view model built from a schedule row, DamagedLog is null and
        /// reading RecordID throws. Return strings follow the same rules as Kit.
        /// </summary>
        public async Task<string> Replacement(decimal quantity)
        {
            IsBusy = true;

            var username = ((Response)Xamarin.Forms.Application.Current.Properties["loginResponse"]).Username.ToUpper();

            var req = new WelteNor.Models.Data.API.AlmeviaARS.Endpoints.PackagingDamagedLog.Replace.Request(new WelteNor.Models.Data.API.AlmeviaARS.Endpoints.PackagingDamagedLog.Replace.ReplacementRequest
            {
                Description = Task.ItemNo,
                FromBin = Task.FirstBinWithAvailableInventory,
                FromLocation = "YORK",
                ItemNo = Task.ItemNo,
                Quantity = quantity,
                Reason = "PACKING REPLACE " + Task.ReferencedTaskID + " " + username + "_" + DateTime.Now.ToString("yyyyMMddHHmmssff"),
                RecordID = DamagedLog.RecordID,
                ToBin = "RAWPRDFLR",
                ToLocation = "YORK",
                UnitOfMeasure = "EACH",
                Username = username
            });

            var response = await System.Threading.Tasks.Task.Run(() => (req.Send(DamagedLog.RecordID)));

            if (response == null)
            {
                IsBusy = false;
                return "No Response";
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                IsBusy = false;
                return response.StatusDescription;
            }

            try
            {
                return response.Content ?? "";
            }
            catch (Exception)
            {
                IsBusy = false;
                return "Unknown error";
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Prints the sheet for the referenced task on an empty printer name. Any non-empty body on
        /// a 200 is treated as a service error message and thrown as PrintTaskSheetException.
        /// </summary>
        public async Task PrintTaskSheet()
        {
            // No finally is used here, so IsBusy is cleared by hand before each throw and again at
            // the end.
            IsBusy = true;

            var username = ((Response)Xamarin.Forms.Application.Current.Properties["loginResponse"]).Username.ToUpper();

            var req = new PrintTaskSheetRequest
            {
                Printer = "",
                TaskID = Task.ReferencedTaskID,
                Username = username
            };

            var res = new WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.PrintTaskSheet.Request(req);
            // Both the request body and the send key use ReferencedTaskID, not TaskID.
            var response = await System.Threading.Tasks.Task.Run(() => (res.Send(Task.ReferencedTaskID)));

            if (response == null)
            {
                IsBusy = false;
                throw new PrintTaskSheetException("No response");
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                IsBusy = false;
                throw new PrintTaskSheetException("Status code returned was " + response.StatusDescription);
            }

            if (response.Content.Length > 0)
            {
                IsBusy = false;
                throw new PrintTaskSheetException(response.Content);
            }

            IsBusy = false;
        }
        /// <summary>
        /// Asks the service to create the header for ReferencedTaskID under the upper-cased user.
        /// Success is a 200 with an empty body. No response, another status, or any body text
        /// becomes a CreateHeaderException carrying that message.
        /// </summary>
        public async Task CreateHeader()
        {
            IsBusy = true;

            var username = ((Response)Xamarin.Forms.Application.Current.Properties["loginResponse"]).Username.ToUpper();

            var req = new CreateTaskHeaderRequest
            {
                TaskID = Task.ReferencedTaskID,
                Username = username
            };

            var res = new WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.CreateHeader.Request(req);
            var response = await System.Threading.Tasks.Task.Run(() => (res.Send(Task.ReferencedTaskID)));

            if (response == null)
            {
                IsBusy = false;
                throw new CreateHeaderException("No response");
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                IsBusy = false;
                throw new CreateHeaderException("Status code returned was " + response.StatusDescription);
            }

            if (response.Content.Length > 0)
            {
                IsBusy = false;
                throw new CreateHeaderException(response.Content);
            }

            IsBusy = false;
        }
        /// <summary>
        /// Marks the kit for ReferencedTaskID complete and sends the bin passed in. Failures follow
        /// CreateHeader's rules but throw KitCompleteException, so a 200 with any text in the body
        /// still counts as an error.
        /// </summary>
        public async Task KitComplete(string bin)
        {
            IsBusy = true;

            var username = ((Response)Xamarin.Forms.Application.Current.Properties["loginResponse"]).Username.ToUpper();

            var req = new KitCompleteRequest
            {
                TaskID = Task.ReferencedTaskID,
                Username = username,
                Bin = bin
            };

            var res = new WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.KitComplete.Request(req);
            var response = await System.Threading.Tasks.Task.Run(() => (res.Send(Task.ReferencedTaskID)));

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
        /// <summary>
        /// Moves the packaging task header named by taskID, not by Task, to the given bin. Only
        /// Task_ID and ToBin go into the request body, and taskID is also the send key.
        /// </summary>
        public async Task MoveKit(string taskID, string bin)
        {
            IsBusy = true;

            var username = ((Response)Xamarin.Forms.Application.Current.Properties["loginResponse"]).Username.ToUpper();

            var req = new PackagingTaskHeaderMoveRequest
            {
                Task_ID = taskID,
                ToBin = bin
            };

            var res = new WelteNor.Models.Data.API.AlmeviaARS.Endpoints.PackagingTaskHeader.Move.Request(req);
            var response = await System.Threading.Tasks.Task.Run(() => (res.Send(taskID)));

            if (response == null)
            {
                IsBusy = false;
                throw new MoveKitException("No response");
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                IsBusy = false;
                throw new MoveKitException("Status code returned was " + response.StatusDescription);
            }

            // A non-empty body on a 200 is taken as the service's error text and thrown as
            // MoveKitException.
            if (response.Content.Length > 0)
            {
                IsBusy = false;
                throw new MoveKitException(response.Content);
            }

            IsBusy = false;
        }
    }
}
