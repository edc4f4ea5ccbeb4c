/*
 * Exposes one constant base URL string for API connections.
 */
namespace WelteNor.Models.Data.API.Connections
{
    public static class Test
    {
        public const string BaseURL = "https://api-test.example";
    }
}
