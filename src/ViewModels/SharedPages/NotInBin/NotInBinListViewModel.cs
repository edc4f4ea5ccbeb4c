/*
 * Loads the shipping-picking exclusions that still need acknowledgement, sorts them by bin for a
 * list, and sends an update for a single exclusion back to the service. Search and UpdateExclusion
 * each run the blocking Send on a worker thread and set IsBusy around it. Both throw when there is
 * no response or the status is not OK. Picking an item from the list raises TaskSelected and
 * leaves the response to the page.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GetListNeedsAck = WelteNor.Models.Data.API.AlmeviaARS.Endpoints.ShippingPickingExclusions.GetListNeedsAck;
using UpdateExclusionEndpoint = WelteNor.Models.Data.API.AlmeviaARS.Endpoints.ShippingPickingExclusions.UpdateExclusion;
using WelteNor.Models.Data.API.AlmeviaARS.Tables;

namespace WelteNor.ViewModels.SharedPages.NotInBin
{
    public class NotInBinListViewModel : BaseViewModel
    {
        private List<Shipping_Picking_Exclusions> tasks;
        private Shipping_Picking_Exclusions selectedTask;
        private bool noItems;

        /// <summary>
        /// Assigning the list also sets NoItems: true for null or an empty list, false otherwise,
        /// so the empty-state flag follows the data.
        /// </summary>
        public List<Shipping_Picking_Exclusions> Tasks
        {
            get => tasks;
            set
            {
                SetProperty(ref tasks, value);
                if (value == null || value.Count == 0)
                {
                    NoItems = true;
                    return;
                }
                else
                {
                    NoItems = false;
                    return;
                }
            }
        }

        public Shipping_Picking_Exclusions SelectedTask
        {
            get => selectedTask;
            set
            {
                SetProperty(ref selectedTask, value);
                // Clearing the selection to null stores it but raises no TaskSelected event.
                if (value == null)
                    return;
                TaskSelected?.Invoke(value);
            }
        }

        public bool NoItems
        {
            get => noItems;
            set => SetProperty(ref noItems, value);
        }

        public async Task Search()
        {
            IsBusy = true;

            Tasks = null;
            // Assigning null to Tasks has just set NoItems to true through its setter. Resetting
            // it here keeps the empty-state message hidden while the request is in flight.
            NoItems = false;

            GetListNeedsAck.Request request = new GetListNeedsAck.Request();
            // Send is synchronous, so it runs on a worker thread and the caller awaits it.
            var response = await Task.Run(() =>
            {
                return request.Send();
            });

            if (response == null) { IsBusy = false; throw new Exception(); }
            if (response.StatusCode != System.Net.HttpStatusCode.OK) { IsBusy = false; throw new Exception(); }
            try
            {
                // Results are ordered by Bin before they are stored, so bins B2 then A1 come back
                // as A1 then B2. The Tasks setter has already set NoItems by this point.
                Tasks = JsonConvert.DeserializeObject<List<Shipping_Picking_Exclusions>>(response.Content).OrderBy(t => t.Bin).ToList();
                if(Tasks == null || Tasks.Count == 0)
                {
                    NoItems = true;
                    return;
                }
                else
                {
                    NoItems = false;
                    return;
                }
            }
            catch (Exception) { IsBusy = false; throw new Exception(); }
            finally { IsBusy = false; }
        }

        public async Task UpdateExclusion(Shipping_Picking_Exclusions exclusion)
        {
            IsBusy = true;

            var request = new UpdateExclusionEndpoint.Request(exclusion);

            var response = await Task.Run(() =>
            {
                return request.Send();
            });

            // IsBusy is cleared by hand before each throw because these checks sit outside the
            // try/finally.
            if (response == null) { IsBusy = false; throw new Exception("No response"); }
            // Any status other than OK fails, even another 2xx. The message carries the status
            // description.
            if (response.StatusCode != System.Net.HttpStatusCode.OK) { IsBusy = false; throw new Exception("Status code returned was " + response.StatusDescription); }

            IsBusy = false;
        }

        public event ItemSelectedHandler TaskSelected;

        public delegate void ItemSelectedHandler(Shipping_Picking_Exclusions Task);
    }
}
