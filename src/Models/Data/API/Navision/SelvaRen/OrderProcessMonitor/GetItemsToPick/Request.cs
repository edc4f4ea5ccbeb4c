/*
 * Fetches the items still to pick for one order; the order number is passed to Send rather than
 * stored, and it replaces the {orderNo} token in the endpoint URL.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.OrderProcessMonitor.GetItemsToPick
{
    public class Request : ApiRequest
    {
        public IRestResponse Send(string orderNo)
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                var request = new RestRequest(ApiConnection.Navision_OrderProcessMonitor_GetItemsToPick.URL.Replace("{orderNo}", orderNo), ApiConnection.Navision_OrderProcessMonitor_GetItemsToPick.Method);
                request.Parameters.Add(ApiConnection.AuthorizationParameter);
                request.RequestFormat = DataFormat.Json;
                request.Timeout = ApiConnection.Timeout;
                return client.Execute(request);
            }
            catch (Exception)
            {
                // Null means building or executing threw; HTTP and transport errors come back in
                // the response itself.
                return null;
            }
        }
    }
}
