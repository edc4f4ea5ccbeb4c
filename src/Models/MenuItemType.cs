/*
 * Names the app's menu destinations. Declaration order sets each value's integer, starting at zero
 * for Overview.
 */
namespace WelteNor.Models
{
    public enum MenuItemType
    {
        Overview,
        Toner,
        Cabling,
        About,
        Logout,
        TonerWarehouse,
        CablingWarehouse,
        TonerQA,
        TonerPacking,
        TonerProduction,
        CablingQA,
        CablingProduction,
        Warehouse,
        Packing,
        Shipping,
        Inventory
    }
}
