/*
 * Fetches the packaging tasks that can be moved, as a GET that carries only the authorization
 * parameter and no body. The raw response goes back for the caller to deserialize, or null if
 * building or sending the request threw.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Credentials;
using WelteNor.Models.Data.API.AlmeviaARS.Tables;

namespace WelteNor.Models.Data.API.AlmeviaARS.Endpoints.PackagingTaskHeader.GetTasksWeCanMove
{
    public class Request : ApiRequest
    {
        public IRestResponse Send()
        {
            try
            {
                RestClient restClient = new RestClient(ApiConnection.BaseURL);

                RestRequest restRequest = new RestRequest(ApiConnection.AlmeviaARS_PackagingTaskHeader_GetTasksWeCanMove.URL, ApiConnection.AlmeviaARS_PackagingTaskHeader_GetTasksWeCanMove.Method);
                restRequest.Parameters.Add(ApiConnection.AuthorizationParameter);
                restRequest.RequestFormat = DataFormat.Json;
                restRequest.Timeout = ApiConnection.Timeout;

                // The content is returned undeserialized; the caller maps it to its own types.
                return restClient.Execute(restRequest);
            }
            catch (Exception)
            {
                return null;
            }            
        }
    }
}
