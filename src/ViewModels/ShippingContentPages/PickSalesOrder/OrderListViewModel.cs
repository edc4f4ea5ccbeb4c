/*
 * Fetches the sales orders that are ready to pick and exposes them for a selectable list. Search
 * clears the Filtered flag and the current list, then runs the blocking OrdersToPick request on a
 * worker thread. It throws when there is no response, when the status is not OK, or when the
 * content fails to deserialize. Choosing an order raises OrderSelected only when the selection
 * actually changes.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using OrdersToPick = WelteNor.Models.Data.API.Navision.SelvaRen.SalesHeader.OrdersToPick;

namespace WelteNor.ViewModels.ShippingContentPages.PickSalesOrder
{
    public class OrderListViewModel : BaseViewModel
    {
        private List<Sales_Header> orders;
        private Sales_Header selectedOrder;
        private bool noItems;
        private bool filtered;

        public List<Sales_Header> Orders
        {
            get => orders;
            set
            {
                SetProperty(ref orders, value);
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

        public Sales_Header SelectedOrder
        {
            get => selectedOrder;
            set
            {
                var valueChanged = false;
                // The change check has to run before SetProperty, because afterwards the field
                // already equals value. Assigning the same order again therefore raises no second
                // OrderSelected.
                if (selectedOrder != value)
                    valueChanged = true;
                SetProperty(ref selectedOrder, value);
                if (value == null || !valueChanged)
                    return;
                OrderSelected?.Invoke(value);
            }
        }

        public bool NoItems
        {
            get => noItems;
            set => SetProperty(ref noItems, value);
        }
        public bool Filtered
        {
            get => filtered;
            set => SetProperty(ref filtered, value);
        }

        public async Task Search()
        {
            // Filtered is only cleared here, so every new search starts unfiltered.
            Filtered = false;

            IsBusy = true;

            Orders = null;
            NoItems = false;

            var request = new OrdersToPick.Request();
            var response = await Task.Run(() =>
            {
                return request.Send();
            });

            if (response == null) { IsBusy = false; throw new Exception(); }
            if (response.StatusCode != System.Net.HttpStatusCode.OK) { IsBusy = false; throw new Exception(); }
            try
            {
                // The Orders setter derives NoItems from the deserialized list, so no separate
                // empty check is needed here.
                Orders = JsonConvert.DeserializeObject<List<Sales_Header>>(response.Content);
                return;
            }
            catch (Exception) { IsBusy = false; throw new Exception(); }
            finally { IsBusy = false; }
        }

        public event ItemSelectedHandler OrderSelected;

        public delegate void ItemSelectedHandler(Sales_Header Order);
    }
}
