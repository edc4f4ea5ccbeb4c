/*
 * Fetches one kitting task by ID: the constructor stores the ID, and Send puts it in place of the
 * {taskID} token in the endpoint template.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.Task;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.KittingTask
{
    public class Request : ApiRequest
    {
        public string TaskID { get; set; }
        public Request(string taskID)
        {
            TaskID = taskID;
        }
        public IRestResponse Send()
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                // Every {taskID} occurrence becomes TaskID; a null TaskID removes the token
                // instead of throwing.
                var request = new RestRequest(ApiConnection.Navision_RalrenorDailyProductionSchedule_KittingTask.URL.Replace("{taskID}", TaskID), ApiConnection.Navision_RalrenorDailyProductionSchedule_KittingTask.Method);
                request.Parameters.Add(ApiConnection.AuthorizationParameter);
                request.RequestFormat = DataFormat.Json;
                request.Timeout = ApiConnection.Timeout;
                return client.Execute(request);
            }
            catch (Exception)
            {
                return null;
            }
        }

    }
}
