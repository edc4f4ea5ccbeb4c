/*
 * Three-valued status with explicit values 0 to 2: all, some or none.
 */
namespace WelteNor.Models.Data.API.Navision.Tables.SelvaRen
{
    public enum BulkStatus
    {
        All = 0,
        Some = 1,
        None = 2
    }
}
