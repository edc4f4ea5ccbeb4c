/*
 * Holds one shipping-picking exclusion in the form the server reads and writes. The parameterless
 * constructor leaves every field at its default for deserialization. The five-argument constructor
 * builds a new record stamped with the local clock, with the deletion and acknowledgement fields
 * set to 0 and empty strings instead of null.
 */
using System;

namespace WelteNor.Models.Data.API.AlmeviaARS.Tables
{
    public class Shipping_Picking_Exclusions
    {
        public int RecordID { get; set; }
        public string SalesOrder { get; set; }
        public string Part { get; set; }
        public string LocationCode { get; set; }
        public string Bin { get; set; }
        public string Username { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        /// <summary>
        /// Nullable, so a missing value from the server stays distinct from 0; new records built
        /// here start at 0.
        /// </summary>
        public int? Deleted { get; set; }
        public string Deleted_Username { get; set; }
        public string Deleted_Date { get; set; }
        public string Deleted_Time { get; set; }
        public int? Ack { get; set; }
        public string Ack_Username { get; set; }
        public string Ack_Date { get; set; }
        public string Ack_Time { get; set; }

        public Shipping_Picking_Exclusions()
        {

        }

        /// <summary>
        /// RecordID starts at 0. Date is eight digits (yyyyMMdd), and Time is a 24-hour clock, so a
        /// quarter past two in the afternoon with 9 seconds becomes "14:15:09".
        /// </summary>
        public Shipping_Picking_Exclusions(string username, string salesOrder, string part, string locationCode, string bin)
        {
            RecordID = 0;
            SalesOrder = salesOrder;
            Part = part;
            LocationCode = locationCode;
            Bin = bin;
            Username = username;
            // The clock is read once, so the date and the time always name the same moment.
            DateTime now = DateTime.Now;
            Date = now.ToString("yyyyMMdd");
            Time = now.ToString("HH:mm:ss");
            Deleted = 0;
            Deleted_Username = "";
            Deleted_Date = "";
            Deleted_Time = "";
            Ack = 0;
            Ack_Username = "";
            Ack_Date = "";
            Ack_Time = "";
        }
    }
}
