/*
 * Moves a packaging task to another bin. The caller builds a PackagingTaskHeaderMoveRequest,
 * passes it to the constructor, and calls Send with the task ID. Send puts the ID into the path
 * and sends the move request as the JSON body through the endpoint's POST.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Credentials;
using WelteNor.Models.Data.API.AlmeviaARS.Tables;

namespace WelteNor.Models.Data.API.AlmeviaARS.Endpoints.PackagingTaskHeader.Move
{
    public class Request : ApiRequest
    {
        PackagingTaskHeaderMoveRequest PackagingTaskHeaderMoveRequest { get; set; }

        public Request(PackagingTaskHeaderMoveRequest packagingTaskHeaderMoveRequest)
        {
            this.PackagingTaskHeaderMoveRequest = packagingTaskHeaderMoveRequest;
        }

        public IRestResponse Send(string taskID)
        {
            try
            {
                RestClient restClient = new RestClient(ApiConnection.BaseURL);

                // For taskID "T100" the path becomes /turbonars/PackagingTaskHeader/T100/Move; a
                // null taskID throws inside the try, so Send returns null.
                RestRequest restRequest = new RestRequest(ApiConnection.AlmeviaARS_PackagingTaskHeader_Move.URL.Replace("{taskID}", taskID.ToString()), ApiConnection.AlmeviaARS_PackagingTaskHeader_Move.Method);
                restRequest.Parameters.Add(ApiConnection.AuthorizationParameter);
                restRequest.RequestFormat = DataFormat.Json;
                restRequest.Timeout = ApiConnection.Timeout;

                restRequest.AddJsonBody(PackagingTaskHeaderMoveRequest);

                return restClient.Execute(restRequest);
            }
            catch (Exception)
            {
                // The caller sees null both for a failure while building the request and for one
                // while executing it.
                return null;
            }
        }


    }

    /// <summary>
    /// Body of the move call; Task_ID is serialized next to ToBin no matter which ID went into the
    /// path.
    /// </summary>
    public class PackagingTaskHeaderMoveRequest
    {
        public string Task_ID { get; set; }
        public string ToBin { get; set; }
    }
}
