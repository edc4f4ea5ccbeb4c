/*
 * Lists the items that use a given item number, a where-used lookup, and reports a tap on one of
 * them through ItemSelected. SearchWhereUsed sends ItemNoWhereUsed, deserializes a list of Item
 * and stores it in Items. The Items setter keeps NoItems in step with the list. IsBusy frames the
 * call, and any failed or unreadable response is thrown as a plain Exception.
 */
#region

using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.Models.Data.API.Navision.SelvaRen.Items.WhereUsed;

#endregion

namespace WelteNor.ViewModels.SharedPages.Items
{
    public class ItemListViewModel : BaseViewModel
    {
        public delegate void ItemSelectedHandler(Item Item);

        private string itemNoWhereUsed;

        private List<Item> items;

        private Item selectedItem;

        private bool noItems;

        public string ItemNoWhereUsed
        {
            set => SetProperty(ref itemNoWhereUsed, value);
            get => itemNoWhereUsed;
        }

        public List<Item> Items
        {
            set
            {
                SetProperty(ref items, value);

                // Null and empty are treated alike, so a page built from a null list shows the
                // empty state at once.
                if (value == null || value.Count == 0)
                    NoItems = true;
                else
                    NoItems = false;
            }
            get => items;
        }

        public Item SelectedItem
        {
            set
            {
                SetProperty(ref selectedItem, value);

                // Only a non-null selection raises ItemSelected; resetting it to null stays
                // silent.
                if (value == null) return;

                ItemSelected?.Invoke(value);
            }
            get => selectedItem;
        }

        public bool NoItems
        {
            set => SetProperty(ref noItems, value);
            get => noItems;
        }

        public event ItemSelectedHandler ItemSelected;

        public ItemListViewModel(List<Item> _items)
        {
            Items = _items;
        }

        public ItemListViewModel(string itemNoWhereUsed)
        {
            ItemNoWhereUsed = itemNoWhereUsed;
        }


        public async Task SearchWhereUsed()
        {
            IsBusy = true;

            // Setting Items to null turns NoItems on through its setter, so it is switched off
            // straight after to hide the empty state during the request.
            Items = null;

            NoItems = false;

            // The request is built from the number given at construction; a page built from a list
            // leaves it null.
            var request = new Request(ItemNoWhereUsed);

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
                var hhArr = JsonConvert.DeserializeObject<List<Item>>(response.Content);

                Items = hhArr;

                if (Items == null || Items.Count == 0)
                    NoItems = true;
                else
                    NoItems = false;
            }
            catch (Exception e)
            {
                // Deserialization errors lose their detail here: a plain Exception is thrown, and
                // the finally block clears IsBusy once more.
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
