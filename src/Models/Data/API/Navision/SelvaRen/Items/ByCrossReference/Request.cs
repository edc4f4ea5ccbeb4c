/*
 * Searches items by cross reference, sending the search text in a JSON body rather than in the
 * URL.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.Items.ByCrossReference
{
    public class Request : ApiRequest
    {
        public string SearchQuery { get; set; }

        public Request(string searchQuery)
        {
            SearchQuery = searchQuery;
        }

        public IRestResponse Send()
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                var request = new RestRequest(ApiConnection.Navision_SelvaRen_Items_ByCrossReference.URL, ApiConnection.Navision_SelvaRen_Items_ByCrossReference.Method);
                request.Parameters.Add(ApiConnection.AuthorizationParameter);
                request.RequestFormat = DataFormat.Json;
                // This serializes the Request object itself, so the body carries SearchQuery as a
                // property along with any other public property the object exposes; renaming
                // SearchQuery changes the JSON the server receives.
                request.AddJsonBody(this); //The entire Request
                request.Timeout = ApiConnection.Timeout;
                return client.Execute(request);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
