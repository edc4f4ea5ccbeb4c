using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.Models.Data.API.Navision.SelvaRen.ProductionOrder.PickComponent;
using WelteNor.ViewModels.ShippingContentPages.PickSalesOrder;
using Xamarin.Forms;
using ByCrossReference = WelteNor.Models.Data.API.Navision.SelvaRen.Items.ByCrossReference;
using ComponentsToPick = WelteNor.Models.Data.API.Navision.SelvaRen.ProductionOrder.ComponentsToPick;
using PickComponentEndpoint = WelteNor.Models.Data.API.Navision.SelvaRen.ProductionOrder.PickComponent;

namespace WelteNor.ViewModels.CablingContentPages
{
    /// <summary>
    /// Picks the components of the listed production orders one by one: the bin is scanned first,
    /// then the item, into the same entry.
    /// </summary>
    public class CablingPickProductionOrderItemViewModel : ScannerToggleViewModel
    {
        private string entryText = "";
        private bool binValidated;
        private Prod_Order_Component componentToPick;

        public List<string> ProdOrderNos { get; set; } = new List<string>();

        public string EntryText
        {
            set => SetProperty(ref entryText, value);
            get => entryText;
        }

        /// <summary>
        /// Whether the component's bin has been scanned; the placeholder and the yellow mark move
        /// from the bin to the item when it has.
        /// </summary>
        public bool BinValidated
        {
            set
            {
                SetProperty(ref binValidated, value);
                OnPropertyChanged(nameof(EntryBoxPlaceholder));
                OnPropertyChanged(nameof(BinCodeTextColor));
                OnPropertyChanged(nameof(ItemNoTextColor));
            }
            get => binValidated;
        }

        public string EntryBoxPlaceholder => BinValidated ? "Scan Item" : "Scan Bin";

        public Color PlaceholderColor => Color.White;

        public Color BinCodeTextColor => BinValidated ? Color.White : Color.Yellow;

        public Color ItemNoTextColor => BinValidated ? Color.Yellow : Color.White;

        public Prod_Order_Component ComponentToPick
        {
            set => SetProperty(ref componentToPick, value);
            get => componentToPick;
        }

        /// <summary>Whether the last search found components still to pick that no bin holds.</summary>
        public bool ComponentsLeftWithoutBin { get; private set; }

        /// <summary>
        /// Goes through the listed orders in turn and takes the first component that still needs
        /// picking from a bin; the orders after it are not asked. False when none is left in a bin
        /// (ComponentsLeftWithoutBin tells whether some are left without one). Throws when a list
        /// could not be loaded.
        /// </summary>
        public async Task<bool> GetNextItemToPickAsync()
        {
            BinValidated = false;
            ComponentsLeftWithoutBin = false;
            foreach (var prodOrderNo in ProdOrderNos)
            {
                var request = new ComponentsToPick.Request();
                var response = await Task.Run(() => request.Send(prodOrderNo));
                if (response == null || response.StatusCode != System.Net.HttpStatusCode.OK) throw new Exception();
                var components = JsonConvert.DeserializeObject<List<Prod_Order_Component>>(response.Content);
                ComponentToPick = components.FirstOrDefault(c => c.Remaining > 0 && !string.IsNullOrEmpty(c.BinCode));
                if (ComponentToPick != null) return true;
                ComponentsLeftWithoutBin |= components.Any(c => c.Remaining > 0);
            }
            return false;
        }

        /// <summary>
        /// Checks a scanned item against the component, as the sales order pick does.
        /// </summary>
        public async Task<SearchResult> Search(string searchText)
        {
            IsBusy = true;

            var request = new ByCrossReference.Request(searchText);
            var response = await Task.Run(() => request.Send());

            try
            {
                if (response == null || response.StatusCode != System.Net.HttpStatusCode.OK) return SearchResult.Error;
                var matching = JsonConvert.DeserializeObject<List<Item>>(response.Content);
                return matching.Any(i => i.No == ComponentToPick.ItemNo) ? SearchResult.CorrectItem : SearchResult.IncorrectItem;
            }
            catch (Exception) { return SearchResult.Error; }
            finally { IsBusy = false; }
        }

        /// <summary>
        /// Returns an empty string on success, else the error to show.
        /// </summary>
        public async Task<string> PickComponent(decimal quantity)
        {
            IsBusy = true;

            var request = new PickComponentEndpoint.Request(new PickComponentRequest()
            {
                ProdOrderNo = ComponentToPick.ProdOrderNo,
                LineNo = ComponentToPick.LineNo,
                ItemNo = ComponentToPick.ItemNo,
                Quantity = quantity,
                FromBin = ComponentToPick.BinCode,
                Username = ((Models.Authenticate.Response)Application.Current.Properties["loginResponse"]).Username.ToUpper()
            });

            var response = await Task.Run(() => request.Send(ComponentToPick.ProdOrderNo));

            IsBusy = false;

            if (response == null) return "No Response";
            if (response.StatusCode != System.Net.HttpStatusCode.OK) return response.StatusDescription;
            return response.Content ?? "";
        }
    }
}
