/*
 * Gets the list of pallet tag printers with a bodiless GET that carries only the authorization
 * parameter. The caller deserializes the response, or receives null if an exception was thrown.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Credentials;

namespace WelteNor.Models.Data.API.AlmeviaARS.Endpoints.PalletTagsPrinters.GetPalletTagsPrinters
{
    public class Request : ApiRequest
    {
        public IRestResponse Send()
        {
            try
            {
                RestClient restClient = new RestClient(ApiConnection.BaseURL);

                RestRequest restRequest = new RestRequest(ApiConnection.AlmeviaARS_PalletTagsPrinters_GetPalletTagsPrinters.URL, ApiConnection.AlmeviaARS_PalletTagsPrinters_GetPalletTagsPrinters.Method);
                restRequest.Parameters.Add(ApiConnection.AuthorizationParameter);
                restRequest.RequestFormat = DataFormat.Json;
                restRequest.Timeout = ApiConnection.Timeout;

                // No path placeholders, so the endpoint URL is used as stored.
                return restClient.Execute(restRequest);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
