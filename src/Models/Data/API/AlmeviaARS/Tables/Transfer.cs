/*
 * Holds one transfer record. Users create it with the seven-argument constructor, the server fills
 * it on reads through the parameterless one, and the create, delete and post requests send it as a
 * body.
 */
using System;

namespace WelteNor.Models.Data.API.AlmeviaARS.Tables
{
    public class Transfer
    {
        public int RecordID { get; set; }
        public string Username { get; set; }
        public string FromLocation { get; set; }
        public string FromBin { get; set; }
        public string ItemNo { get; set; }
        public string Description { get; set; }
        public decimal Quantity { get; set; }
        public string UnitOfMeasure { get; set; }
        public DateTime DateTimeAdded { get; set; }
        public decimal PostedQuantity { get; set; }
        public decimal RemainingQuantity { get; set; }
        /// <summary>
        /// Formats with up to 18 decimal places and drops trailing zeros: 12.500 gives "12.5" and
        /// 3.000 gives "3", using the current culture's decimal separator.
        /// </summary>
        public string RemainingQuantityString
        {
            get
            {
                return RemainingQuantity.ToString("0.##################");
            }
        }
        public string HighestBinWithInventory { get; set; }

        public Transfer()
        {

        }

        /// <summary>
        /// RecordID, DateTimeAdded, PostedQuantity and RemainingQuantity keep their defaults (0 and
        /// DateTime.MinValue), so a new transfer has no path ID until the server assigns one.
        /// </summary>
        public Transfer(string username, string itemNo, string description, decimal quantity, string unitOfMeasure, string fromLocation, string fromBin)
        {
            this.Username = username;
            this.ItemNo = itemNo;
            this.Description = description;
            this.Quantity = quantity;
            this.UnitOfMeasure = unitOfMeasure;
            this.FromLocation = fromLocation;
            this.FromBin = fromBin;
        }
    }
}
