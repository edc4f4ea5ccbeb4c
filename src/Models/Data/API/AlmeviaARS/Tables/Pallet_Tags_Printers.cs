/*
 * Row shape for one pallet tag printer, with flags marking it inactive or the default for bulk
 * pulls or pallet tags.
 */
namespace WelteNor.Models.Data.API.AlmeviaARS.Tables
{
    public class Pallet_Tags_Printers
    {
        public int RecordID { get; set; }
        public string Printer { get; set; }
        public string Description { get; set; }
        public bool InActive { get; set; }
        public bool Default_Pull_Bulk_Printer { get; set; }
        public bool Default_Pallet_Tag_Printer { get; set; }
    }
}
