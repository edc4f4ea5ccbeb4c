/*
 * Posts a quantity from a stored transfer to a target location and bin. The caller fills a
 * TransferToPost around an existing Transfer, and Send takes the path ID from the nested
 * Transfer's RecordID. The whole TransferToPost is the JSON body. A null wrapper or Transfer
 * throws inside the try and returns null.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.AlmeviaARS.Tables;

namespace WelteNor.Models.Data.API.AlmeviaARS.Endpoints.Transfer.PostTransfer
{
    public class Request : ApiRequest
    {
        public TransferToPost TransferToPost { get; set; }


        public Request(TransferToPost transferToPost)
        {
            this.TransferToPost = transferToPost;
        }

        public IRestResponse Send()
        {
            try
            {
                RestClient restClient = new RestClient(ApiConnection.BaseURL);

                // Transfer.RecordID 9 gives /turbonars/transfer/9, the same path DeleteTransfer
                // uses, but with POST.
                RestRequest restRequest = new RestRequest(ApiConnection.AlmeviaARS_Transfer_PostTransfer.URL.Replace("{id}", TransferToPost.Transfer.RecordID.ToString()), ApiConnection.AlmeviaARS_Transfer_PostTransfer.Method);
                restRequest.Parameters.Add(ApiConnection.AuthorizationParameter);
                restRequest.RequestFormat = DataFormat.Json;
                restRequest.Timeout = ApiConnection.Timeout;

                restRequest.AddJsonBody(TransferToPost);

                return restClient.Execute(restRequest);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Body of the post call; QuantityToTransfer is decimal, so partial quantities survive
    /// serialization, and PostingDate is sent as the full DateTime.
    /// </summary>
    public class TransferToPost
    {
        public Models.Data.API.AlmeviaARS.Tables.Transfer Transfer { get; set; }
        public decimal QuantityToTransfer { get; set; }
        public string ToLocation { get; set; }
        public string ToBin { get; set; }
        public string Reason { get; set; }
        public DateTime PostingDate { get; set; }
    }
}
