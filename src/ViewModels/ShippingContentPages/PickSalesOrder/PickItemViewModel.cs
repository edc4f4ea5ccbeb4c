/*
 * Handles the picking of one order line. It checks that an entered reference matches the line's
 * item, moves stock from the line's bin into the SHIPPING bin or back, records a picking exclusion
 * for the line's item and bin, and finishes the order. Each network call runs its blocking Send on
 * a worker thread and clears IsBusy before returning. Unlike the list view models, these methods
 * report request failures through return values (a SearchResult, false, or a string) instead of
 * throwing. Pick and unpick build the same PickItemRequest shape and differ only in bin direction
 * and Reason prefix.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelteNor.Models.Data.API.Navision.Tables;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.Models.Data.API.Navision.SelvaRen.OrderProcessMonitor.DonePicking;
using WelteNor.Models.Data.API.Navision.SelvaRen.OrderProcessMonitor.PickItem;
using WelteNor.Models.Data.API.AlmeviaARS.Tables;
using ByCrossReference = WelteNor.Models.Data.API.Navision.SelvaRen.Items.ByCrossReference;
using DonePickingEndpoint = WelteNor.Models.Data.API.Navision.SelvaRen.OrderProcessMonitor.DonePicking;
using PickItemEndpoint = WelteNor.Models.Data.API.Navision.SelvaRen.OrderProcessMonitor.PickItem;
using UnPickItemEndpoint = WelteNor.Models.Data.API.Navision.SelvaRen.OrderProcessMonitor.UnPickItem;
using CreateExclusion = WelteNor.Models.Data.API.AlmeviaARS.Endpoints.ShippingPickingExclusions.CreateExclusion;
using Xamarin.Forms;

namespace WelteNor.ViewModels.ShippingContentPages.PickSalesOrder
{
    public class PickItemViewModel : BaseViewModel
    {
        public OrderProcessMonitor OrderLine { get; set; }
        public bool LastOrderLineToPick { get; set; } = false;

        private string searchText = "";
        private string binText = "";
        private bool binNull = true;
        private bool binValidated = false;

        public string CameraIcon
        {
            get => "\uF030";
        }

        public string SearchText
        {
            get => searchText;
            set => SetProperty(ref searchText, value);
        }

        public string BinText
        {
            get => binText;
            set => SetProperty(ref binText, value);
        }

        public bool BinNull
        {
            get => binNull;
            set => SetProperty(ref binNull, value);
        }

        public bool BinValidated
        {
            get => binValidated;
            set => SetProperty(ref binValidated, value);
        }

        private List<Item> matchingItems;
        public List<Item> MatchingItems
        {
            get => matchingItems;
            set => SetProperty(ref matchingItems, value);
        }

        public PickItemViewModel(OrderProcessMonitor orderLine, bool lastOrderLineToPick) 
        { 
            OrderLine = orderLine;
            LastOrderLineToPick = lastOrderLineToPick;
        }

        public async Task<SearchResult> Search()
        {
            IsBusy = true;

            MatchingItems = null;

            // The request captures SearchText before the box is cleared, so the input is emptied
            // for the next entry whatever the outcome.
            var request = new ByCrossReference.Request(SearchText);
            SearchText = "";

            var response = await Task.Run(() =>
            {
                return request.Send();
            });

            // A missing response or a non-OK status returns Error rather than throwing.
            if (response == null) { IsBusy = false; return SearchResult.Error; }
            if (response.StatusCode != System.Net.HttpStatusCode.OK) { IsBusy = false; return SearchResult.Error; }
            try
            {
                var matching = JsonConvert.DeserializeObject<List<Item>>(response.Content);
                if(matching != null)
                {
                    // If any returned item's No equals the line's ItemNo, the result is
                    // CorrectItem and MatchingItems stays null. Otherwise the results are kept in
                    // MatchingItems and IncorrectItem is returned. An empty list therefore counts
                    // as IncorrectItem, while a null one counts as Error.
                    if(matching.Where(i => i.No == OrderLine.ItemNo).Count() > 0)
                    {
                        return SearchResult.CorrectItem;
                    }
                    MatchingItems = matching;
                    return SearchResult.IncorrectItem;
                }
                else
                {
                    return SearchResult.Error;
                }
            }
            catch (Exception) { IsBusy = false; return SearchResult.Error; }
            finally { IsBusy = false; }
        }

        public async Task<bool> NotInBin()
        {
            IsBusy = true;

            // The exclusion takes the username as stored, not upper-cased as in the pick calls,
            // along with the order, item, the literal location "YORK" and the line's first bin
            // with available inventory.
            var exclusion = new Shipping_Picking_Exclusions(((Models.Authenticate.Response)Application.Current.Properties["loginResponse"]).Username, OrderLine.SalesOrderNo, OrderLine.ItemNo, "YORK", OrderLine.FirstBinWithAvailableInventory);

            var request = new CreateExclusion.Request(exclusion);

            var response = await Task.Run(() =>
            {
                return request.Send();
            });

            if (response == null) { IsBusy = false; return false; }
            // This endpoint must answer Created. Any other status, OK included, returns false.
            if (response.StatusCode != System.Net.HttpStatusCode.Created) { IsBusy = false; return false; }

            IsBusy = false;

            return true;
        }

        public async Task<string> PickItem(decimal quantity)
        {
            IsBusy = true;

            var username = ((Models.Authenticate.Response)Application.Current.Properties["loginResponse"]).Username.ToUpper();

            // Moves quantity from the line's first available bin to SHIPPING within the same
            // location. Reason joins the order number, the upper-cased user and a 16-digit local
            // timestamp (yyyyMMddHHmmssff). For example, order S100 and user u1 give "SHIPPING
            // PICKITEM S100 U1_" followed by those digits.
            var pickItemRequest = new PickItemRequest()
            {
                Description = OrderLine.Description,
                FromBin = OrderLine.FirstBinWithAvailableInventory,
                FromLocation = "YORK",
                ItemNo = OrderLine.ItemNo,
                Quantity = quantity,
                Reason = "SHIPPING PICKITEM " + OrderLine.SalesOrderNo + " " + username + "_" + DateTime.Now.ToString("yyyyMMddHHmmssff"),
                OrderNo = OrderLine.SalesOrderNo,
                LineNo = OrderLine.LineNo,
                ToBin = "SHIPPING",
                ToLocation = "YORK",
                UnitOfMeasure = "EACH",
                Username = username
            };

            var request = new PickItemEndpoint.Request(pickItemRequest);

            var response = await Task.Run(() =>
            {
                // The order number is passed to Send as well as being carried inside the request
                // body.
                return request.Send(OrderLine.SalesOrderNo);
            });

            // The returned string is the status description on failure and the response content
            // (or "") on OK, so the string by itself does not mark success.
            if (response == null) { IsBusy = false; return "No Response"; }
            if (response.StatusCode != System.Net.HttpStatusCode.OK) { IsBusy = false; return response.StatusDescription; }


            try { return response.Content ?? ""; }
            catch (Exception) { IsBusy = false; return "Unknown error"; }
            finally { IsBusy = false; }
        }

        public async Task<string> UnPickItem(decimal quantity)
        {
            IsBusy = true;

            var username = ((Models.Authenticate.Response)Application.Current.Properties["loginResponse"]).Username.ToUpper();

            // Reverses a pick: quantity leaves SHIPPING and goes into the bin typed in BinText,
            // upper-cased, so "a-01" is sent as "A-01". The Reason prefix switches to UNPICKITEM
            // in the same format.
            var pickItemRequest = new PickItemRequest()
            {
                Description = OrderLine.Description,
                FromBin = "SHIPPING",
                FromLocation = "YORK",
                ItemNo = OrderLine.ItemNo,
                Quantity = quantity,
                Reason = "SHIPPING UNPICKITEM " + OrderLine.SalesOrderNo + " " + username + "_" + DateTime.Now.ToString("yyyyMMddHHmmssff"),
                OrderNo = OrderLine.SalesOrderNo,
                LineNo = OrderLine.LineNo,
                ToBin = BinText.ToUpper(),
                ToLocation = "YORK",
                UnitOfMeasure = "EACH",
                Username = username
            };

            var request = new UnPickItemEndpoint.Request(pickItemRequest);

            var response = await Task.Run(() =>
            {
                return request.Send(OrderLine.SalesOrderNo);
            });

            if (response == null) { IsBusy = false; return "No Response"; }
            // Mirrors PickItem: a missing response gives "No Response", and a non-OK status gives
            // its description.
            if (response.StatusCode != System.Net.HttpStatusCode.OK) { IsBusy = false; return response.StatusDescription; }

            try { return response.Content ?? ""; }
            catch (Exception) { IsBusy = false; return "Unknown error"; }
            finally { IsBusy = false; }
        }

        public async Task<string> DonePicking()
        {
            IsBusy = true;

            var username = ((Models.Authenticate.Response)Application.Current.Properties["loginResponse"]).Username.ToUpper();

            // Same call as OrderLineListViewModel.DonePicking, but keyed by this line's sales
            // order number. The result string is returned unchanged.
            var result = await DonePickingEndpoint.Request.CreateAndSend(new DonePickingRequest()
            {
                OrderNo = OrderLine.SalesOrderNo,
                Username = username
            });

            IsBusy = false;

            return result;
        }
    }
}
