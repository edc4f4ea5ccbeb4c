/*
 * Holds the picking state of one sales order line and derives display values from it: whether the
 * line still needs picking, how much stock is available against what remains, and how far the line
 * was overpicked.
 */
using System;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.Navision.Tables
{
    public class OrderProcessMonitor
    {
        public string SalesOrderNo { get; set; }

        public int LineNo { get; set; }

        public WareHouseStatus WareHouseStatus { get; set; }

        public System.DateTime ShipmentDate { get; set; }

        public string ShipmentMethodCode { get; set; }

        public string ShippingAgentCode { get; set; }

        public string ItemNo { get; set; }

        public string Description { get; set; }

        public string UnitOfMeasure { get; set; }

        public decimal QuantityToBePicked { get; set; }

        public decimal QtyPick { get; set; }

        public decimal AvailableToKit { get; set; }

        public string FirstBinWithAvailableInventory { get; set; }

        public int BinRanking { get; set; }

        public decimal AvailableInFirstBin { get; set; }

        public decimal QuantityPicked { get; set; }

        public decimal OutstandingQuantityToPick { get; set; }

        public bool PickComplete { get; set; }

        public bool Overpicked { get; set; }

        /// <summary>
        /// Either flag alone is enough, and a line that is both complete and overpicked also
        /// counts.
        /// </summary>
        public bool DoesntNeedPicked
        {
            get
            {
                if (PickComplete || Overpicked) return true;
                return false;
            }
        }

        public BulkStatus Status
        {
            get
            {
                try
                {
                    // Zero available gives None, an amount between zero and the outstanding
                    // quantity gives Some, and anything else gives All. For example, with 5
                    // outstanding, 3 available is Some, 5 or 8 is All, and a negative amount also
                    // falls to All.
                    if (AvailableToKit == 0)
                        return BulkStatus.None;
                    else if (AvailableToKit > 0 && AvailableToKit < OutstandingQuantityToPick)
                        return BulkStatus.Some;
                    else
                        return BulkStatus.All;
                }
                catch (Exception)
                {
                    return BulkStatus.None;
                }
            }
        }

        /// <summary>
        /// Outstanding goes negative once more was picked than needed, so negating it gives the
        /// excess: an outstanding quantity of -2 means 2 overpicked.
        /// </summary>
        public decimal QuantityOverpicked => (-1) * OutstandingQuantityToPick;
    }
}
