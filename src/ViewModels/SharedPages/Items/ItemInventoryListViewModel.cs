/*
 * Fetches the stock figures for one item and exposes them, with a NoInventory flag that tells the
 * page to show an empty state. Search sends the item number, deserializes a single Inventory
 * object, and sets NoInventory from its QtyLocations list. Failures are thrown as plain exceptions
 * once IsBusy is cleared.
 */
#region

using System;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.Models.Data.API.Navision.SelvaRen.Items.Inventory;

#endregion

namespace WelteNor.ViewModels.SharedPages.Items
{
    public class ItemInventoryListViewModel : BaseViewModel
    {
        private Item item;

        private Inventory inventory;

        private bool noInventory;

        public Item Item
        {
            set => SetProperty(ref item, value);
            get => item;
        }

        public Inventory Inventory
        {
            set => SetProperty(ref inventory, value);
            get => inventory;
        }

        public bool NoInventory
        {
            set => SetProperty(ref noInventory, value);
            get => noInventory;
        }

        public ItemInventoryListViewModel(Item _item)
        {
            Item = _item;
        }

        /// <summary>
        /// Builds an Item that carries only its number, which is all Search reads from it.
        /// </summary>
        public ItemInventoryListViewModel(string itemNo)
        {
            Item = new Item {No = itemNo};
        }

        public async Task Search()
        {
            IsBusy = true;

            Inventory = null;

            // Reset while loading so the page shows no empty-state message until a result arrives.
            NoInventory = false;

            var request = new Request(Item.No);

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
                var hhArr = JsonConvert.DeserializeObject<Inventory>(response.Content);

                Inventory = hhArr;

                // Inventory counts as empty in three cases: no object, a null QtyLocations list,
                // or a list with zero entries.
                if (Inventory == null || Inventory.QtyLocations == null || Inventory.QtyLocations.Count == 0)
                    NoInventory = true;
                else
                    NoInventory = false;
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
