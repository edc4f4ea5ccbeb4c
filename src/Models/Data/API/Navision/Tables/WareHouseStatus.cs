/*
 * Nine warehouse status codes with explicit values 0 to 8, so each member keeps its number even if
 * members are reordered.
 */
namespace WelteNor.Models.Data.API.Navision.Tables
{
    public enum WareHouseStatus
    {
        In_Schedule = 0,
        Scheduled = 1,
        Avail_To_Pick = 2,
        Avail_To_Pack = 3,
        Avail_To_Ship = 4,
        Shipped = 5,
        Closed = 6,
        ReleasedToWarehouse = 7,
        SentToWarehouse = 8
    }
}
