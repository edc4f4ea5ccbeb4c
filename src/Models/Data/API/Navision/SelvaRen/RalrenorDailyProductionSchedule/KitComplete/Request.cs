/*
 * Sends a kit-complete call for a production-schedule task. KitCompleteRequest carries the task
 * ID, user and bin, and Send puts the task ID in the URL template and the whole object in the JSON
 * body.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.KitComplete
{
    public class KitCompleteRequest
    {
        public string TaskID { get; set; }
        public string Username { get; set; }
        public string Bin { get; set; }
    }


    public class Request : ApiRequest
    {
        public KitCompleteRequest KitCompleteRequest { get; set; }
        public Request(KitCompleteRequest kitCompleteRequest)
        {
            KitCompleteRequest = kitCompleteRequest;
        }
        /// <summary>
        /// Send's taskID, not KitCompleteRequest.TaskID, decides the URL, so a mismatch would
        /// address one task while describing another in the body.
        /// </summary>
        public IRestResponse Send(string taskID)
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                var request = new RestRequest(ApiConnection.Navision_RalrenorDailyProductionSchedule_Task_KitComplete.URL.Replace("{taskID}", taskID), ApiConnection.Navision_RalrenorDailyProductionSchedule_Task_KitComplete.Method);
                request.Parameters.Add(ApiConnection.AuthorizationParameter);
                request.RequestFormat = DataFormat.Json;
                request.Timeout = ApiConnection.Timeout;
                request.AddJsonBody(KitCompleteRequest);
                return client.Execute(request);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
