/*
 * Holds the fixed base address used for live API connections.
 */
namespace WelteNor.Models.Data.API.Connections
{
    public static class Live
    {
        public const string BaseURL = "https://api.warehouse.example";
    }
}
