/*
 * Sends a PickItemRequest to the un-pick endpoint of an order; it uses the same body shape as the
 * pick call, imported from the PickItem namespace. Only the endpoint differs, so changing
 * PickItemRequest changes the body of both calls.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

using WelteNor.Models.Data.API.Navision.SelvaRen.OrderProcessMonitor.PickItem;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.OrderProcessMonitor.UnPickItem
{
    public class Request : ApiRequest
    {
        public PickItemRequest PickItemRequest { get; set; }
        public Request(PickItemRequest pickItemRequest)
        {
            PickItemRequest = pickItemRequest;
        }
        /// <summary>
        /// The orderNo argument builds the URL and is not checked against PickItemRequest.OrderNo
        /// in the body.
        /// </summary>
        public IRestResponse Send(string orderNo)
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                var request = new RestRequest(ApiConnection.Navision_OrderProcessMonitor_UnPick.URL.Replace("{orderNo}", orderNo), ApiConnection.Navision_OrderProcessMonitor_UnPick.Method);
                request.Parameters.Add(ApiConnection.AuthorizationParameter);
                request.RequestFormat = DataFormat.Json;
                request.Timeout = ApiConnection.Timeout;
                request.AddJsonBody(PickItemRequest);
                return client.Execute(request);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    
}
