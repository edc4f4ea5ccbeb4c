/*
 * Drives the replacement of one damaged-packaging entry, held in Task. Search looks up a scanned
 * code by cross reference and reports whether the scan matches the entry's ItemNo. NotInBin
 * records a picking exclusion for the entry's bin. Kit posts a move of the replacement stock from
 * that bin to RAWPRDFLR. Each of the three sends its request on a worker thread, sets IsBusy
 * around the call and reports the outcome through its return value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.KitTask;
using WelteNor.Models.Data.API.AlmeviaARS.Tables;
using Newtonsoft.Json;

namespace WelteNor.ViewModels.PackingContentPages.Kitting
{
    public class ReplacementsViewModel : BaseViewModel
    {
        public Packaging_Damaged_Log Task { get; set; }

        string searchText = "";
        public bool LastBulkChildTask { get; set; }
       
        public string CameraIcon => "\uf030";

        public string SearchText
        {
            get => searchText;
            set => SetProperty(ref searchText, value);
        }

        string binText = "";
        public string BinText { get => binText; set => SetProperty(ref binText, value); }

        bool binNull = true;
        public bool BinNull { get => binNull; set => SetProperty(ref binNull, value); }

        bool binValidated = false;
        public bool BinValidated { get => binValidated; set => SetProperty(ref binValidated, value); }

        List<Item> matchingItems;
        public List<Item> MatchingItems { get => matchingItems; set => SetProperty(ref matchingItems, value); }

        public ReplacementsViewModel(Packaging_Damaged_Log task)
        {
            Task = task;
        }

        
        /// <summary>
        /// Returns CorrectItem when any returned item's No equals Task.ItemNo. Otherwise it returns
        /// IncorrectItem with MatchingItems set to the results. A missing, non-OK, null or
        /// unparseable response returns Error.
        /// </summary>
        public async Task<SearchResult> Search()
        {
            IsBusy = true;
            MatchingItems = null;

            var req = new Models.Data.API.Navision.SelvaRen.Items.ByCrossReference.Request(SearchText);
            // SearchText is cleared before sending, so the entry box is ready for the next scan
            // whatever the outcome.
            SearchText = "";
            var response = await System.Threading.Tasks.Task.Run(() => req.Send());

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
                List<Item> items = JsonConvert.DeserializeObject<List<Item>>(response.Content);

                if (items != null)
                {
                    // An empty list has no match, so it yields IncorrectItem with an empty
                    // MatchingItems.
                    if (items.Where(i => (i.No == Task.ItemNo)).Count() > 0)
                        return SearchResult.CorrectItem;

                    MatchingItems = items;
                    return SearchResult.IncorrectItem;
                }
                else
                    return SearchResult.Error;
            }
            catch (Exception e)
            {
                IsBusy = false;
                return SearchResult.Error;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns true only for 201 Created; any other status, or no response, returns false.
        /// </summary>
        public async Task<bool> NotInBin()
        {
            IsBusy = true;

            // The exclusion ties together the logged-in user, the task, the item, the fixed
            // location "YORK" and the bin the stock was expected in.
            var exclusion = new Shipping_Picking_Exclusions(((Models.Authenticate.Response)App.Current.Properties["loginResponse"]).Username,
                Task.TaskID,
                Task.ItemNo,
                "YORK",
                Task.FirstBinWithAvailableInventory);

            var req = new Models.Data.API.AlmeviaARS.Endpoints.ShippingPickingExclusions.CreateExclusion.Request(exclusion);
            var response = await System.Threading.Tasks.Task.Run(() => req.Send());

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
        /// On OK this returns the response body, or "" when the body is null. Otherwise it returns
        /// "No Response" or the status description, so the caller must read the string to tell the
        /// outcomes apart.
        /// </summary>
        public async Task<string> Kit(string bulkBarcode, decimal quantity)
        {
            IsBusy = true;

            string username = ((Models.Authenticate.Response)App.Current.Properties["loginResponse"]).Username.ToUpper();

            // Stock moves in EACH units from the entry's bin to RAWPRDFLR, both within YORK.
            // Reason joins the task ID, the user and a timestamp to hundredths of a second: task
            // T1 for user USER1 gives "PACKING REPLACEMENT T1 USER1_" followed by 16 digits.
            var data = new TaskKitRequest
            {
                BulkBarcode = bulkBarcode,
                Description = Task.ItemNo,
                FromBin = Task.FirstBinWithAvailableInventory,
                FromLocation = "YORK",
                ItemNo = Task.ItemNo,
                Quantity = quantity,
                Reason = "PACKING REPLACEMENT " + Task.TaskID + " " + username + "_" + DateTime.Now.ToString("yyyyMMddHHmmssff"),
                TaskID = Task.TaskID,
                ToBin = "RAWPRDFLR",
                ToLocation = "YORK",
                UnitOfMeasure = "EACH",
                Username = username
            };

            var req = new Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.KitTask.Request(data);
            // The task ID is passed to Send as well as being set in the request body.
            var response = await System.Threading.Tasks.Task.Run(() => req.Send(Task.TaskID));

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
            catch (Exception e)
            {
                IsBusy = false;
                return "Unknown error";
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
