/*
 * Lists four shipping and handling charge options, numbered 0 to 3, from nothing charged to a flat
 * rate for both.
 */
namespace WelteNor.Models.Data.API.Navision.Tables.SelvaRen
{
    public enum SalesHeaderHandlingCharge
    {
        ShippingAndHandlingNotCharged = 0,
        ActualShippingAndHandlingCharged = 1,
        FlatRateShippingCharged = 2,
        FlatRateShippingAndHandlingCharged = 3
    }
}
