/*
 * Lists the lines of one sales order that still need picking, lets the user choose a line, and
 * reports the whole order as done. The order is fixed at construction. Its number drives both the
 * GetItemsToPick request in Search and the DonePicking call. Search returns a flag that says
 * whether any line is still open. Selecting a line raises OrderLineSelected only for lines that
 * have a bin to pick from or are overpicked, and each non-null selection is cleared afterwards.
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
using DonePickingEndpoint = WelteNor.Models.Data.API.Navision.SelvaRen.OrderProcessMonitor.DonePicking;
using GetItemsToPick = WelteNor.Models.Data.API.Navision.SelvaRen.OrderProcessMonitor.GetItemsToPick;
using Xamarin.Forms;

namespace WelteNor.ViewModels.ShippingContentPages.PickSalesOrder
{
    public class OrderLineListViewModel : BaseViewModel
    {
        private List<OrderProcessMonitor> orderLines;
        private OrderProcessMonitor selectedOrderLine;
        private bool noItems;

        public Sales_Header OrderToPick { get; }

        public List<OrderProcessMonitor> OrderLines
        {
            get => orderLines;
            set
            {
                // Like the other list setters here, this keeps NoItems in step with the data: true
                // for null or empty, false otherwise.
                SetProperty(ref orderLines, value);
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

        public OrderProcessMonitor SelectedOrderLine
        {
            get => selectedOrderLine;
            set
            {
                SetProperty(ref selectedOrderLine, value);
                // A line raises OrderLineSelected when FirstBinWithAvailableInventory is
                // non-empty, or when it has no such bin but Overpicked is true. A line with
                // neither is just deselected.
                if (value == null)
                    return;
                else if (value.FirstBinWithAvailableInventory != null && value.FirstBinWithAvailableInventory.Length > 0)
                    OrderLineSelected?.Invoke(value);
                else if (value.Overpicked)
                    OrderLineSelected?.Invoke(value);
                // Clearing the selection re-enters this setter with null, which stops at the null
                // check, so nothing stays selected in the list.
                SelectedOrderLine = null;
            }
        }

        public bool NoItems
        {
            get => noItems;
            set => SetProperty(ref noItems, value);
        }

        public OrderLineListViewModel(Sales_Header order)
        {
            OrderToPick = order;
        }

        public async Task<string> DonePicking()
        {
            IsBusy = true;

            // Application.Current.Properties must already hold an Authenticate.Response under
            // loginResponse, or this lookup or cast throws. The username is sent upper-cased.
            var username = ((Models.Authenticate.Response)Application.Current.Properties["loginResponse"]).Username.ToUpper();

            var result = await DonePickingEndpoint.Request.CreateAndSend(new DonePickingRequest()
            {
                OrderNo = OrderToPick.No_,
                Username = username
            });

            IsBusy = false;

            return result;
        }

        public async Task<bool> Search()
        {
            IsBusy = true;

            OrderLines = null;
            // Overrides the NoItems value that the null assignment just set, so the empty message
            // stays hidden during loading.
            NoItems = false;

            var request = new GetItemsToPick.Request();
            var response = await Task.Run(() =>
            {
                return request.Send(OrderToPick.No_);

            });

            // These checks sit outside the try, so IsBusy is reset by hand before throwing.
            if (response == null) { IsBusy = false; throw new Exception(); }
            if (response.StatusCode != System.Net.HttpStatusCode.OK) { IsBusy = false; throw new Exception(); }
            try
            {
               
                OrderLines = JsonConvert.DeserializeObject<List<OrderProcessMonitor>>(response.Content);

                // An empty or null result returns true, the same as a result with open lines.
                if (OrderLines == null || OrderLines.Count == 0)
                {
                    NoItems = true;
                    return true;
                }

                if (OrderLines !=  null && OrderLines.Count > 0)
                {
                    // Returns false only when lines came back and every one has PickComplete set.
                    // For example, three complete lines give false, but one open line among them
                    // gives true.
                    if (OrderLines.Where(t => !t.PickComplete).Count() == 0)
                    {
                        return false;
                    }
                }
            }
            catch (Exception) { IsBusy = false; throw new Exception(); }
            finally { IsBusy = false; }

            return true;
        }

        public event ItemSelectedHandler OrderLineSelected;
        public event EmptyHandler NoMoreBulkToPull;

        public delegate void ItemSelectedHandler(OrderProcessMonitor orderLine);
        public delegate void EmptyHandler();
    }
}
