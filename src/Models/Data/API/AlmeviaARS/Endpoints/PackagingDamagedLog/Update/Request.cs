/*
 * Sends an edited Packaging_Damaged_Log back with the endpoint's PUT. The record is kept privately
 * from construction and serialized whole as the JSON body, while the id given to Send fills the
 * path. An exception thrown inside Send returns null instead of a response.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.AlmeviaARS.Tables;

namespace WelteNor.Models.Data.API.AlmeviaARS.Endpoints.PackagingDamagedLog.Update
{
    public class Request : ApiRequest
    {
        private Packaging_Damaged_Log Packaging_Damaged_Log { get; set; }

        public Request(Packaging_Damaged_Log packaging_Damaged_Log)
        {
            Packaging_Damaged_Log = packaging_Damaged_Log;
        }

        public IRestResponse Send(int id)
        {
            try
            {
                RestClient restClient = new RestClient(ApiConnection.BaseURL);

                // The path id comes from the argument, not from the log's RecordID: id 7 gives
                // /turbonars/PackagingDamagedLog/7.
                RestRequest restRequest = new RestRequest(ApiConnection.AlmeviaARS_PackagingDamagedLog_Update.URL.Replace("{id}", id.ToString()), ApiConnection.AlmeviaARS_PackagingDamagedLog_Update.Method);
                restRequest.Parameters.Add(ApiConnection.AuthorizationParameter);
                restRequest.RequestFormat = DataFormat.Json;
                restRequest.Timeout = ApiConnection.Timeout;
                restRequest.AddJsonBody(Packaging_Damaged_Log);

                return restClient.Execute(restRequest);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
