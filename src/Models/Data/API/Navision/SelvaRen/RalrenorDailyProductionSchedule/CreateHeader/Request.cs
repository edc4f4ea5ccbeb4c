/*
 * Asks the server to create a header for a production-schedule task. CreateTaskHeaderRequest
 * carries the task ID and user, Request holds it, and Send puts the task ID into the URL and the
 * object into the JSON body.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.CreateHeader
{
    public class CreateTaskHeaderRequest
    {
        public string TaskID { get; set; }
        public string Username { get; set; }
       
    }


    public class Request : ApiRequest
    {
        public CreateTaskHeaderRequest CreateTaskHeaderRequest { get; set; }
        public Request(CreateTaskHeaderRequest createTaskHeaderRequest)
        {
            CreateTaskHeaderRequest = createTaskHeaderRequest;
        }
        /// <summary>
        /// taskID fills the {taskID} token, while the body's TaskID is set separately by the
        /// caller, so the two should match, for example both T-42.
        /// </summary>
        public IRestResponse Send(string taskID)
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                var request = new RestRequest(ApiConnection.Navision_RalrenorDailyProductionSchedule_Task_CreateHeader.URL.Replace("{taskID}", taskID), ApiConnection.Navision_RalrenorDailyProductionSchedule_Task_CreateHeader.Method);
                request.Parameters.Add(ApiConnection.AuthorizationParameter);
                request.RequestFormat = DataFormat.Json;
                request.Timeout = ApiConnection.Timeout;
                request.AddJsonBody(CreateTaskHeaderRequest);
                return client.Execute(request);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
