/*
 * Fetches the production-schedule tasks offered for reprinting with a bodyless call to a fixed
 * endpoint. It returns the raw RestSharp response, or null when building or sending threw.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.TasksWeCanReprint
{
    public class Request : ApiRequest
    {
        public IRestResponse Send()
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                var request = new RestRequest(ApiConnection.Navision_RalrenorDailyProductionSchedule_TasksWeCanReprint.URL, ApiConnection.Navision_RalrenorDailyProductionSchedule_TasksWeCanReprint.Method);
                request.Parameters.Add(ApiConnection.AuthorizationParameter);
                request.RequestFormat = DataFormat.Json;
                request.Timeout = ApiConnection.Timeout;
                // Each call builds a new RestClient and RestRequest, and no state is kept between
                // calls.
                return client.Execute(request);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
