/*
 * Fetches the kitting task list and can include bulk tasks. KittingResponse models a result as the
 * task rows plus a flag for whether replacements are needed, though Send returns only the raw
 * response.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.Kitting
{

    public class KittingResponse
    {
        public List<RALRENOR_Daily_Production_Schedule> Tasks { get; set; }

        public bool ReplacementsNeeded { get; set; }
    }

    
    public class Request : ApiRequest
    {
        /// <summary>
        /// Set once at construction and never changed, so a new Request is needed to change the
        /// filter.
        /// </summary>
        private bool ShowBulkTasks;
        public Request(bool showBulkTasks)
        {
            ShowBulkTasks = showBulkTasks;
        }
        public IRestResponse Send()
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                // A bool interpolates as True or False, so true gives the URL plus
                // ?ShowBulkTasks=True.
                var request = new RestRequest(ApiConnection.Navision_RalrenorDailyProductionSchedule_Kitting.URL + $"?ShowBulkTasks={ShowBulkTasks}", ApiConnection.Navision_RalrenorDailyProductionSchedule_Kitting.Method);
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
