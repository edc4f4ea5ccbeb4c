/*
 * Sends a damaged-packaging replacement to the server. The caller fills a ReplacementRequest,
 * wraps it in Request, and calls Send with the log record's ID. Send puts that ID into the
 * endpoint path and sends the whole ReplacementRequest as the JSON body. The address, credentials
 * and timeout come from the ApiConnection that ApiRequest supplies.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.AlmeviaARS.Tables;

namespace WelteNor.Models.Data.API.AlmeviaARS.Endpoints.PackagingDamagedLog.Replace
{
    /// <summary>
    /// Body of the replace call; its RecordID is serialized as given and is separate from the
    /// recordID that Send puts into the path.
    /// </summary>
    public class ReplacementRequest
    {
        public int RecordID { get; set; }
        public string Username { get; set; }
        public string FromLocation { get; set; }
        public string FromBin { get; set; }
        public string ToLocation { get; set; }
        public string ToBin { get; set; }
        public string ItemNo { get; set; }
        public string Description { get; set; }
        public decimal Quantity { get; set; }
        public string UnitOfMeasure { get; set; }
        public string Reason { get; set; }
    }

    public class Request : ApiRequest
    {
        public ReplacementRequest ReplacementRequest { get; set; }

        public Request(ReplacementRequest replacementRequest)
        {
            this.ReplacementRequest = replacementRequest;
        }

        public IRestResponse Send(int recordID)
        {
            try
            {
                RestClient restClient = new RestClient(ApiConnection.BaseURL);

                // The ID fills only the path: recordID 42 gives
                // /turbonars/PackagingDamagedLog/42/Replace, sent with the endpoint's POST.
                RestRequest restRequest = new RestRequest(ApiConnection.AlmeviaARS_PackagingDamagedLog_Replace.URL.Replace("{recordID}", recordID.ToString()), ApiConnection.AlmeviaARS_PackagingDamagedLog_Replace.Method);
                restRequest.Parameters.Add(ApiConnection.AuthorizationParameter);
                restRequest.RequestFormat = DataFormat.Json;
                restRequest.Timeout = ApiConnection.Timeout;
                restRequest.AddJsonBody(ReplacementRequest);

                return restClient.Execute(restRequest);
            }
            catch (Exception)
            {
                // Any exception while building or executing the request becomes null, so callers
                // must check for null before they read a status or content.
                return null;
            }
        }
    }
}
