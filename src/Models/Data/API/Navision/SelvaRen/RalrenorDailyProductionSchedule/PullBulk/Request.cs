/*
 * Calls the pull-bulk endpoint of the production schedule with a bodyless request to a fixed URL.
 * Send returns the raw response, or null if an exception occurred.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.PullBulk
{
    public class Request : ApiRequest
    {
        public IRestResponse Send()
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                var request = new RestRequest(ApiConnection.Navision_RalrenorDailyProductionSchedule_PullBulk.URL, ApiConnection.Navision_RalrenorDailyProductionSchedule_PullBulk.Method);
                request.Parameters.Add(ApiConnection.AuthorizationParameter);
                request.RequestFormat = DataFormat.Json;
                request.Timeout = ApiConnection.Timeout;
                // No values are sent apart from the shared authorization parameter.
                return client.Execute(request);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
