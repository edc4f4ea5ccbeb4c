/*
 * Names sub-menu destinations and declares only TonerWarehouse, whose value is zero.
 */
namespace WelteNor.Models
{
    public enum MenuSubItemType
    {
        TonerWarehouse
    }
}
