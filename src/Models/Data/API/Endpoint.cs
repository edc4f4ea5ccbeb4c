/*
 * Pairs a URL with the RestSharp HTTP method used to call it; both can be given at construction or
 * set later.
 */
using RestSharp;

namespace WelteNor.Models.Data.API
{
    public class Endpoint
    {
        public string Name { get; }

        public string URL { get; set; }

        public Method Method { get; set; }

        public Endpoint() { }

        public Endpoint(string URL, Method method)
        {
            this.URL = URL;
            this.Method = method;
        }
    }
}
