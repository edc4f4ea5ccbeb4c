/*
 * Fetches several production-schedule tasks at once by sending their IDs in a JSON body to a fixed
 * URL.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using Xamarin.Essentials;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.Tasks
{
    public class Request : ApiRequest
    {
        public List<string> TaskIDs { get; set; }
        public Request(List<string> taskIDs)
        {
            TaskIDs = taskIDs;
        }
        public IRestResponse Send()
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                var request = new RestRequest(ApiConnection.Navision_RalrenorDailyProductionSchedule_Tasks.URL, ApiConnection.Navision_RalrenorDailyProductionSchedule_Tasks.Method);
                request.Parameters.Add(ApiConnection.AuthorizationParameter);
                request.RequestFormat = DataFormat.Json;
                request.Timeout = ApiConnection.Timeout;
                // This serializes the object itself, so the body is an object with a TaskIDs
                // array, for example TaskIDs holding T1 and T2, along with any other public
                // property the object exposes.
                request.AddJsonBody(this);
                return client.Execute(request);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
