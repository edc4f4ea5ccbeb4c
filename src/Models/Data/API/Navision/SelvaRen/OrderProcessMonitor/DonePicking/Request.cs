/*
 * Marks an order as done picking. DonePickingRequest holds the order number and user, and Request
 * sends it as JSON to a URL built from the order number. CreateAndSend wraps both steps and turns
 * the outcome into a single string.
 */
using RestSharp;
using System;
using System.Threading.Tasks;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.OrderProcessMonitor.DonePicking
{
    public class DonePickingRequest
    {
        public string OrderNo { get; set; }
        public string Username { get; set; }
    }
    public class Request : ApiRequest
    {
        public DonePickingRequest DonePickingRequest { get; set; }
        public Request(DonePickingRequest donePickingRequest)
        {
            DonePickingRequest = donePickingRequest;
        }
        public IRestResponse Send(string orderNo)
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                var request = new RestRequest(ApiConnection.Navision_OrderProcessMonitor_DonePicking.URL.Replace("{orderNo}", orderNo), ApiConnection.Navision_OrderProcessMonitor_DonePicking.Method);
                request.Parameters.Add(ApiConnection.AuthorizationParameter);
                request.RequestFormat = DataFormat.Json;
                request.Timeout = ApiConnection.Timeout;
                request.AddJsonBody(DonePickingRequest);
                return client.Execute(request);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Runs the synchronous Send on the thread pool so the caller can await it. It returns No
        /// Response when Send gave null, the status description for any status other than 200, and
        /// otherwise the body or an empty string.
        /// </summary>
        public static async Task<string> CreateAndSend (DonePickingRequest donePickingRequest)
        {
            var donePickingApiRequest = new Request(donePickingRequest);
            // The URL's order number comes from the same object that forms the body, so the two
            // always agree. A null donePickingRequest throws here, outside Send's try, and
            // surfaces from the await.
            var response = await Task.Run(() => donePickingApiRequest.Send(donePickingRequest.OrderNo));
            if (response == null)
            {
                return "No Response";
            }
                
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                return response.StatusDescription;
            }

            try
            {
                return response.Content ?? "";
            }
            catch (Exception)
            {
                return "Unknown error";
            }
        }
    }
}
