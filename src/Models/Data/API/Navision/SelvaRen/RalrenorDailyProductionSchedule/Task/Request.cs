/*
 * Fetches one production-schedule task by ID. Unlike KittingTask's Request, the ID is passed to
 * Send rather than stored on the object.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.Task
{
    public class Request : ApiRequest
    {
        public IRestResponse Send(string taskID)
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                // taskID replaces each {taskID} token; a null removes it, since string.Replace
                // treats a null replacement as empty.
                var request = new RestRequest(ApiConnection.Navision_RalrenorDailyProductionSchedule_Task.URL.Replace("{taskID}", taskID), ApiConnection.Navision_RalrenorDailyProductionSchedule_Task.Method);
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
