/*
 * Holds one damaged-packaging log row as the server exchanges it, plus three read-only values
 * computed from it. QuantityToReplace is the requested quantity minus the quantity already
 * replaced. RequestedDate parses the stored date string. Status compares the stock available for
 * kitting with QuantityToReplace and gives the BulkStatus the display uses.
 */
using System;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.AlmeviaARS.Tables
{
    public class Packaging_Damaged_Log
    {
        public int RecordID { get; set; }
        public string ItemNo { get; set; }
        public int Quantity { get; set; }
        public string Requested_By { get; set; }
        public string Requested_Date { get; set; }
        public string Requested_Time { get; set; }
        public int Quantity_Replaced { get; set; }
        public bool Replaced { get; set; }
        public string Replaced_By { get; set; }
        public string Replaced_Date { get; set; }
        public string Replaced_Time { get; set; }
        public string Reason { get; set; }

        public string TaskID { get; set; }
        public string Cell { get; set; }

        /// <summary>
        /// Decimal, unlike the int quantities, so Status compares a decimal against an int through
        /// implicit conversion.
        /// </summary>
        public decimal AvailableToKit { get; set; }
        public string FirstBinWithAvailableInventory { get; set; }
        public int BinRanking { get; set; }
        public decimal AvailableInFirstBin { get; set; }

        public int QuantityToReplace
        {
            get
            {
                // Quantity 10 with Quantity_Replaced 4 gives 6; if more was replaced than
                // requested, the result is negative.
                return Quantity - Quantity_Replaced;
            }
        }
        public DateTime RequestedDate
        {
            get
            {
                // Requires exactly eight digits in yyyyMMdd form; a null or differently formatted
                // Requested_Date throws from ParseExact, because this getter has no catch.
                return DateTime.ParseExact(Requested_Date, "yyyyMMdd", null);
            }
        }

        public BulkStatus Status
        {
            get
            {
                try
                {
                    // Exactly zero available gives None no matter what QuantityToReplace is.
                    if (AvailableToKit == 0)
                    {
                        return BulkStatus.None;
                    }
                    // With QuantityToReplace 6, an AvailableToKit of 2.5 falls here and gives
                    // Some.
                    if (AvailableToKit > 0 && AvailableToKit < QuantityToReplace)
                    {
                        return BulkStatus.Some;
                    }
                    // AvailableToKit 6 or more with QuantityToReplace 6 gives All; so does any
                    // positive amount once QuantityToReplace is zero or negative.
                    if (AvailableToKit >= QuantityToReplace)
                    {
                        return BulkStatus.All;
                    }
                    //Should never happen but will return All for display in case it does.
                    return BulkStatus.All;
                }
                catch (Exception)
                {
                    return BulkStatus.All;
                }
            }
        }
    }
}
