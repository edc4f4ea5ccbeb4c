/*
 * Creates a transfer by sending the given Transfer as the JSON body of a POST to a path without
 * placeholders. Any exception while building or executing the request returns null.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Credentials;
using WelteNor.Models.Data.API.AlmeviaARS.Tables;

namespace WelteNor.Models.Data.API.AlmeviaARS.Endpoints.Transfer.CreateTransfer
{
    public class Request : ApiRequest
    {
        /// <summary>
        /// Public and settable, so the body is whatever Transfer is assigned when Send runs.
        /// </summary>
        public Models.Data.API.AlmeviaARS.Tables.Transfer Transfer { get; set; }

        public Request(Models.Data.API.AlmeviaARS.Tables.Transfer transfer)
        {
            this.Transfer = transfer;
        }

        public IRestResponse Send()
        {
            try
            {
                RestClient restClient = new RestClient(ApiConnection.BaseURL);

                RestRequest restRequest = new RestRequest(ApiConnection.AlmeviaARS_Transfer_CreateTransfer.URL, ApiConnection.AlmeviaARS_Transfer_CreateTransfer.Method);
                restRequest.Parameters.Add(ApiConnection.AuthorizationParameter);
                restRequest.RequestFormat = DataFormat.Json;
                restRequest.Timeout = ApiConnection.Timeout;

                // The whole Transfer object is serialized, including read-only properties such as
                // RemainingQuantityString if the serializer includes them.
                restRequest.AddJsonBody(Transfer);

                return restClient.Execute(restRequest);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
