/*
 * Deletes a transfer. Send takes the ID from Transfer.RecordID and sends the same Transfer as a
 * JSON body on a DELETE request. A null Transfer throws inside the try and returns null.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.AlmeviaARS.Tables;

namespace WelteNor.Models.Data.API.AlmeviaARS.Endpoints.Transfer.DeleteTransfer
{
    public class Request : ApiRequest
    {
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

                // RecordID 9 gives /turbonars/transfer/9. The path matches PostTransfer's, so the
                // DELETE method alone separates the two calls.
                RestRequest restRequest = new RestRequest(ApiConnection.AlmeviaARS_Transfer_DeleteTransfer.URL.Replace("{id}", Transfer.RecordID.ToString()), ApiConnection.AlmeviaARS_Transfer_DeleteTransfer.Method);
                restRequest.Parameters.Add(ApiConnection.AuthorizationParameter);
                restRequest.RequestFormat = DataFormat.Json;
                restRequest.Timeout = ApiConnection.Timeout;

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
