/*
 * Creates a shipping-picking exclusion by sending the given Shipping_Picking_Exclusions record as
 * the JSON body of a POST. The path has no placeholder, so the record's RecordID reaches the
 * server only inside the body. Any exception gives null instead of a response.
 */
using RestSharp;
using System;

namespace WelteNor.Models.Data.API.AlmeviaARS.Endpoints.ShippingPickingExclusions.CreateExclusion
{
    public class Request : ApiRequest
    {
        /// <summary>
        /// Public, so the record can be replaced after construction and before Send; Send
        /// serializes whatever is set at that moment.
        /// </summary>
        public AlmeviaARS.Tables.Shipping_Picking_Exclusions Exclusion { get; set; }

        public Request(AlmeviaARS.Tables.Shipping_Picking_Exclusions exclusion)
        {
            Exclusion = exclusion;
        }

        public IRestResponse Send()
        {
            try
            {
                RestClient restClient = new RestClient(ApiConnection.BaseURL);

                RestRequest restRequest = new RestRequest(ApiConnection.AlmeviaARS_ShippingPickingExclusions_CreateExclusion.URL, ApiConnection.AlmeviaARS_ShippingPickingExclusions_CreateExclusion.Method);
                restRequest.Parameters.Add(ApiConnection.AuthorizationParameter);
                restRequest.RequestFormat = DataFormat.Json;
                restRequest.Timeout = ApiConnection.Timeout;
                restRequest.AddJsonBody(Exclusion);

                return restClient.Execute(restRequest);
            }
            catch (Exception)
            {
                // Null tells the caller that no response exists at all.
                return null;
            }
        }
    }
}
