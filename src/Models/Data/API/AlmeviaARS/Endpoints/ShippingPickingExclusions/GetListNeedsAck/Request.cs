/*
 * Fetches the exclusions that still need acknowledgement, as a bodiless GET with the authorization
 * parameter. The response comes back raw for the caller to deserialize, or null if an exception
 * was thrown.
 */
using RestSharp;
using System;

namespace WelteNor.Models.Data.API.AlmeviaARS.Endpoints.ShippingPickingExclusions.GetListNeedsAck
{
    public class Request : ApiRequest
    {
        public IRestResponse Send()
        {
            try
            {
                RestClient restClient = new RestClient(ApiConnection.BaseURL);

                RestRequest restRequest = new RestRequest(ApiConnection.AlmeviaARS_ShippingPickingExclusions_GetListNeedsAck.URL, ApiConnection.AlmeviaARS_ShippingPickingExclusions_GetListNeedsAck.Method);
                restRequest.Parameters.Add(ApiConnection.AuthorizationParameter);
                restRequest.RequestFormat = DataFormat.Json;
                restRequest.Timeout = ApiConnection.Timeout;

                // The content is not parsed here.
                return restClient.Execute(restRequest);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
