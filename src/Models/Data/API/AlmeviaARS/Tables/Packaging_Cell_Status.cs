/*
 * Row shape for a packaging cell's status; its dates and times are strings, so their formats
 * depend on what the server sends.
 */
namespace WelteNor.Models.Data.API.AlmeviaARS.Tables
{
    public class Packaging_Cell_Status
    {
        public int RecordID { get; set; }
        public string Cell { get; set; }
        public string Status { get; set; }
        public string Update_Date { get; set; }
        public string Update_Time { get; set; }
        public string CheckIn_Date { get; set; }
        public string CheckIn_Time { get; set; }
        public string Current_Task { get; set; }
        public string Computer_Name { get; set; }
        /// <summary>
        /// The app version string is stored as text, with no parsing.
        /// </summary>
        public string AppVersion { get; set; }
    }
}
