/*
 * Fetches the active transfers of one user through a GET. The username from the constructor is put
 * into the path, and no body is sent. The raw response, or null after an exception, goes back to
 * the caller.
 */
using RestSharp;
using System;

namespace WelteNor.Models.Data.API.AlmeviaARS.Endpoints.Transfer.GetTransferListByUserActive
{
    public class Request : ApiRequest
    {
        public string Username { get; set; }

        public Request(string username)
        {
            Username = username;
        }

        public IRestResponse Send()
        {
            try
            {
                RestClient restClient = new RestClient(ApiConnection.BaseURL);

                // Username "user1" gives /turbonars/transfer/byuser/user1/active. The value is
                // inserted with plain string replacement, so any characters it holds go straight
                // into the path.
                RestRequest restRequest = new RestRequest(ApiConnection.AlmeviaARS_Transfer_GetTransferListByUserActive.URL.Replace("{username}", Username), ApiConnection.AlmeviaARS_Transfer_GetTransferListByUserActive.Method);
                restRequest.Parameters.Add(ApiConnection.AuthorizationParameter);
                restRequest.RequestFormat = DataFormat.Json;
                restRequest.Timeout = ApiConnection.Timeout;

                return restClient.Execute(restRequest);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
