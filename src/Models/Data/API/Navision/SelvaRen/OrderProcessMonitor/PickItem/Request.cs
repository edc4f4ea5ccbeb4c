/*
 * Records a pick against an order. PickItemRequest describes a quantity of an item moved from one
 * location and bin to another, with the line, user, unit and reason, and Request sends it as the
 * JSON body to the order's pick URL.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.OrderProcessMonitor.PickItem
{
    public class PickItemRequest
    {
        public string OrderNo { get; set; }
        public int LineNo { get; set; }
        public string Username { get; set; }
        public string FromLocation { get; set; }
        public string FromBin { get; set; }
        public string ToLocation { get; set; }
        public string ToBin { get; set; }
        public string ItemNo { get; set; }
        public string Description { get; set; }
        public decimal Quantity { get; set; }
        public string UnitOfMeasure { get; set; }
        public string Reason { get; set; }
    }

    public class Request : ApiRequest
    {
        public PickItemRequest PickItemRequest { get; set; }
        public Request(PickItemRequest pickItemRequest)
        {
            PickItemRequest = pickItemRequest;

        }
        /// <summary>
        /// orderNo fills the URL while PickItemRequest.OrderNo travels in the body. They are
        /// independent here, so callers should pass the same order number to both.
        /// </summary>
        public IRestResponse Send(string orderNo)
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                var request = new RestRequest(ApiConnection.Navision_OrderProcessMonitor_Pick.URL.Replace("{orderNo}", orderNo), ApiConnection.Navision_OrderProcessMonitor_Pick.Method);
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
