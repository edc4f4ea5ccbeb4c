/*
 * Requests where-used information for one item by putting the constructor's item number into the
 * endpoint URL template; Send returns the raw response.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.Items.WhereUsed
{
    public class Request : ApiRequest
    {
        public string ItemNo { get; set; }

        public Request(string itemNo)
        {
            ItemNo = itemNo;
        }
        public IRestResponse Send()
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                // ItemNo replaces each {no} token; a null ItemNo just removes the token, because
                // string.Replace treats a null replacement as empty, and no exception is raised.
                var request = new RestRequest(ApiConnection.Navision_SelvaRen_Items_WhereUsed.URL.Replace("{no}", ItemNo), ApiConnection.Navision_SelvaRen_Items_WhereUsed.Method);
                request.Parameters.Add(ApiConnection.AuthorizationParameter);
                request.RequestFormat = DataFormat.Json;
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
