/*
 * Shows what one bin at a location holds and lets the user pick lines from it by tapping, by
 * entering an item cross-reference, or all at once. SearchBin checks the bin first and loads its
 * contents through the private Search only when the bin exists and is not blocked. Outcomes reach
 * the page through events rather than exceptions: picks go out as lists through ItemSelected, and
 * the not-found, blocked and error cases each have their own event. QtyParts is the shared state
 * that both tapping and SearchItem pick from, and its setter keeps NoItems in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using RestSharp;
using WelteNor.Models.Data.API.Navision.SelvaRen.Locations.Bins.Contents;
using Item = WelteNor.Models.Data.API.Navision.Tables.SelvaRen.Item;

namespace WelteNor.ViewModels.SharedPages.BinContents
{
    public class BinContentsListViewModel : BaseViewModel
    {
        private string location;
        private string bin;

        public string Location
        {
            get { return location; }
            set { SetProperty(ref location, value); }
        }

        public string Bin
        {
            get { return bin; }
            set { SetProperty(ref bin, value); }
        }

        public string CameraIcon { get; } = "\uF030";

        private string searchText = "";

        public string SearchText
        {
            get { return searchText; }
            set { SetProperty(ref searchText, value); }
        }

        private List<QtyPart> qtyParts;

        public List<QtyPart> QtyParts
        {
            get { return qtyParts; }
            set
            {
                SetProperty(ref qtyParts, value);
                if (value == null || value.Count == 0)
                {
                    NoItems = true;
                }
                else
                {
                    NoItems = false;
                }
            }
        }

        private QtyPart selectedQtyPart;

        public QtyPart SelectedQtyPart
        {
            get { return selectedQtyPart; }
            set
            {
                // Each non-null tap raises ItemSelected with a one-element list, the same list
                // shape that SearchItem and SelectAll use.
                SetProperty(ref selectedQtyPart, value);
                if (value == null) return;
                var parts = new List<QtyPart> {value};
                ItemSelected?.Invoke(parts);
            }
        }

        public delegate void ItemSelectedHandler(List<QtyPart> QtyPart);
        public event ItemSelectedHandler ItemSelected;
        public delegate void EmptyAction();
        public event EmptyAction DataRefreshed;
        public event EmptyAction ErrorGettingBin;
        public event EmptyAction ErrorGettingItem;
        public delegate void StringAction(string binCode);
        public event StringAction BinNotFound;
        public event StringAction BinBlocked;
        public event StringAction ItemNotFound;
        public event StringAction ItemNotInList;

        private bool noItems;
        public bool NoItems
        {
            get { return noItems; }
            set { SetProperty(ref noItems, value); }
        }

        /// <summary>
        /// The bin code is upper-cased once here and used as is by every request, so bin must not
        /// be null.
        /// </summary>
        public BinContentsListViewModel(string location, string bin)
        {
            Location = location;
            Bin = bin.ToUpper();
        }

        /// <summary>
        /// Throws on a missing, non-OK or unreadable response; SearchBin, its caller, catches these
        /// and raises ErrorGettingBin.
        /// </summary>
        private async Task Search()
        {
            QtyParts = null;
            NoItems = false;
            var request = new WelteNor.Models.Data.API.Navision.SelvaRen.Locations.Bins.Contents.Request(Location, Bin);
            var response = await Task.Run(() => request.Send());
            if (response == null)
            {
                throw new Exception();
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new Exception();
            }

            try
            {
                QtyParts = Newtonsoft.Json.JsonConvert.DeserializeObject<List<QtyPart>>(response.Content);
                if (QtyParts == null || QtyParts.Count == 0)
                {
                    NoItems = true;
                }
                else
                {
                    NoItems = false;
                }
            }
            catch (Exception)
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Looks up the bin record. No match raises BinNotFound, a blocked first match raises
        /// BinBlocked, and any other result loads the contents. Null or non-OK responses raise
        /// ErrorGettingBin and return before the try block, so DataRefreshed is not raised for
        /// them.
        /// </summary>
        public async Task SearchBin()
        {
            IsBusy = true;
            var request = new WelteNor.Models.Data.API.Navision.SelvaRen.Bins.Request(Location, Bin);
            var response = await Task.Run(() => request.Send());
            if (response == null)
            {
                IsBusy = false;
                ErrorGettingBin?.Invoke();
                return;
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                IsBusy = false;
                ErrorGettingBin?.Invoke();
                return;
            }

            try
            {
                var temp = Newtonsoft.Json.JsonConvert.DeserializeObject<List<WelteNor.Models.Data.API.Navision.Tables.SelvaRen.Bin>>(response.Content);
                if (temp.Count == 0)
                {
                    BinNotFound?.Invoke(Bin);
                }
                else if (!temp.First().Blocked)
                {
                    await Search();
                }
                else
                {
                    BinBlocked?.Invoke(Bin);
                }
            }
            catch (Exception)
            {
                ErrorGettingBin?.Invoke();
            }
            finally
            {
                // On every path that enters the try, the method waits 100 ms, then clears IsBusy
                // and raises DataRefreshed.
                await Task.Delay(100);
                IsBusy = false;
                DataRefreshed?.Invoke();
            }
        }

        public async Task SearchItem()
        {
            IsBusy = true;
            // The text is captured and the field is cleared before the request, so the field is
            // empty even if the lookup fails.
            var itemToSearch = SearchText;
            SearchText = "";
            var request = new WelteNor.Models.Data.API.Navision.SelvaRen.Items.ByCrossReference.Request(itemToSearch);
            var response = await Task.Run(() => request.Send());
            if (response == null)
            {
                IsBusy = false;
                ErrorGettingItem?.Invoke();
                return;
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                IsBusy = false;
                ErrorGettingItem?.Invoke();
                return;
            }

            try
            {
                var temp = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Item>>(response.Content);
                if (temp.Count == 0)
                {
                    // ItemNotFound gets the text as entered, while ItemNotInList below gets the
                    // resolved item number.
                    ItemNotFound?.Invoke(itemToSearch);
                    // Returning here still runs the finally block, so IsBusy is cleared and
                    // DataRefreshed is raised.
                    return;
                }

                // Only the first cross-reference match is used, and only the first QtyPart with
                // that item number is sent. If QtyParts is null because no contents were loaded,
                // Where throws and the catch raises ErrorGettingItem.
                var t = QtyParts.Where(q => q.ItemNo == temp[0].No).ToList();
                if (t != null && t.Count > 0)
                {
                    var keepers = new List<QtyPart>();
                    keepers.Add(t[0]);
                    ItemSelected?.Invoke(keepers);
                }
                else
                {
                    ItemNotInList?.Invoke(temp[0].No);
                }
            }
            catch (Exception)
            {
                ErrorGettingItem?.Invoke();
            }
            finally
            {
                IsBusy = false;
                DataRefreshed?.Invoke();
            }
        }

        /// <summary>
        /// Passes the whole list, which may be null or empty if no contents were loaded. The method
        /// awaits nothing, so it completes synchronously.
        /// </summary>
        public async Task SelectAll()
        {
            ItemSelected?.Invoke(QtyParts);
        }
    }
}
