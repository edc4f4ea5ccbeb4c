/*
 * Sends one pick of a production order component. PickComponentRequest carries the line, item,
 * quantity, source bin and user, and Request sends it as the JSON body of one blocking call.
 */
using RestSharp;
using System;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.ProductionOrder.PickComponent
{
    /// <summary>
    /// Body of the pick call; its property names become the JSON field names.
    /// </summary>
    public class PickComponentRequest
    {
        public string ProdOrderNo { get; set; }
        public int LineNo { get; set; }
        public string ItemNo { get; set; }
        public decimal Quantity { get; set; }
        public string FromBin { get; set; }
        public string Username { get; set; }
    }

    public class Request : ApiRequest
    {
        public PickComponentRequest PickComponentRequest { get; set; }
        /// <summary>
        /// The body is fixed when the request is built, while the order number for the path goes to
        /// Send separately, so the two are not checked against each other.
        /// </summary>
        public Request(PickComponentRequest pickComponentRequest)
        {
            PickComponentRequest = pickComponentRequest;
        }
        public IRestResponse Send(string prodOrderNo)
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                var request = new RestRequest(ApiConnection.Navision_SelvaRen_ProductionOrder_PickComponent.URL.Replace("{prodOrderNo}", prodOrderNo), ApiConnection.Navision_SelvaRen_ProductionOrder_PickComponent.Method);
                request.Parameters.Add(ApiConnection.AuthorizationParameter);
                request.RequestFormat = DataFormat.Json;
                request.Timeout = ApiConnection.Timeout;
                // Only the body object is serialized, not this Request.
                request.AddJsonBody(PickComponentRequest);
                return client.Execute(request);
            }
            catch (Exception)
            {
                // Null on any exception; the view model reports it as no response.
                return null;
            }
        }
    }
}
