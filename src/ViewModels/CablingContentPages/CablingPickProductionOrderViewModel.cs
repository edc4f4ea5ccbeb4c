/*
 * Collects the lines of each scanned production order into one observable list that the page binds
 * to. CanPickOrders follows the list's count through the collection's change event.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using Lines = WelteNor.Models.Data.API.Navision.SelvaRen.ProductionOrder.Lines;

namespace WelteNor.ViewModels.CablingContentPages
{
    /// <summary>
    /// Holds the lines of the production orders scanned for one picking run.
    /// </summary>
    public class CablingPickProductionOrderViewModel : ScannerToggleViewModel
    {
        private string productionOrderNumber = "";

        public string ProductionOrderNumber
        {
            set => SetProperty(ref productionOrderNumber, value);
            get => productionOrderNumber;
        }

        public ObservableCollection<Prod_Order_Line> ProdOrderLines { get; } = new ObservableCollection<Prod_Order_Line>();

        public bool CanPickOrders => ProdOrderLines.Count > 0;

        public CablingPickProductionOrderViewModel()
        {
            // CanPickOrders is computed from the count rather than stored, so without this its
            // bindings would not update when lines are added.
            ProdOrderLines.CollectionChanged += (sender, e) => OnPropertyChanged(nameof(CanPickOrders));
        }

        /// <summary>
        /// Adds the order's lines and returns false when it has none; throws when they could not
        /// be loaded.
        /// </summary>
        public async Task<bool> AddOrder(string prodOrderNo)
        {
            IsBusy = true;
            SpinnerText = "Loading " + prodOrderNo;

            try
            {
                var request = new Lines.Request();
                var response = await Task.Run(() => request.Send(prodOrderNo));

                // A bare Exception signals a load failure; the finally still clears IsBusy before
                // the exception reaches the caller.
                if (response == null || response.StatusCode != System.Net.HttpStatusCode.OK) throw new Exception();

                var lines = JsonConvert.DeserializeObject<List<Prod_Order_Line>>(response.Content);
                // Null or empty content means the order has no lines, and nothing is added.
                if (lines == null || lines.Count == 0) return false;

                // Only the first line of each order shows the remove button, so an order with
                // three lines gets one button, on its first line.
                lines[0].RemoveVisible = true;
                // Lines are appended after those of earlier orders; scanning the same order again
                // adds its lines a second time.
                lines.ForEach(ProdOrderLines.Add);
                return true;
            }
            finally { IsBusy = false; }
        }
    }
}
