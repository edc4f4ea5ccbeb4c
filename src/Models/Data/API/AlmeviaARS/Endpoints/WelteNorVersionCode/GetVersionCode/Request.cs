/*
 * Reads the version code from the server with a bodiless GET that carries only the authorization
 * parameter. The raw response goes back to the caller, or null if an exception was thrown while
 * building or sending.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Credentials;
using WelteNor.Models.Data.API.AlmeviaARS.Tables;
using WelteNor.Models.Data.API.AlmeviaARS.Views;

namespace WelteNor.Models.Data.API.AlmeviaARS.Endpoints.WelteNorVersionCode.GetVersionCode
{
    public class Request : ApiRequest
    {
        public IRestResponse Send()
        {
            try
            {
                RestClient restClient = new RestClient(ApiConnection.BaseURL);

                RestRequest restRequest = new RestRequest(ApiConnection.AlmeviaARS_WelteNorVersionCode_GetVersionCode.URL, ApiConnection.AlmeviaARS_WelteNorVersionCode_GetVersionCode.Method);
                restRequest.Parameters.Add(ApiConnection.AuthorizationParameter);
                restRequest.RequestFormat = DataFormat.Json;
                restRequest.Timeout = ApiConnection.Timeout;

                // The caller parses the content and compares it against the app's own version.
                return restClient.Execute(restRequest);
            }
            catch (Exception)
            {
                return null;
            }
        }

        
    }
}
