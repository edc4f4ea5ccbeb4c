/*
 * Asks the server to print a task sheet. PrintTaskSheetRequest names the task, user and printer,
 * and Send puts the task ID in the URL and the object in the JSON body.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.PrintTaskSheet
{
    public class PrintTaskSheetRequest
    {
        public string TaskID { get; set; }
        public string Username { get; set; }
        public string Printer { get; set; }
    }

    public class Request : ApiRequest
    {
        public PrintTaskSheetRequest PrintTaskSheetRequest { get; set; }
        public Request(PrintTaskSheetRequest printTaskSheetRequest)
        {
            PrintTaskSheetRequest = printTaskSheetRequest;
        }
        /// <summary>
        /// The URL's task ID comes from this argument and is not compared with
        /// PrintTaskSheetRequest.TaskID, so callers should pass the same value to both.
        /// </summary>
        public IRestResponse Send(string taskID)
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                var request = new RestRequest(ApiConnection.Navision_RalrenorDailyProductionSchedule_Task_PrintTaskSheet.URL.Replace("{taskID}", taskID), ApiConnection.Navision_RalrenorDailyProductionSchedule_Task_PrintTaskSheet.Method);
                request.Parameters.Add(ApiConnection.AuthorizationParameter);
                request.RequestFormat = DataFormat.Json;
                request.Timeout = ApiConnection.Timeout;
                request.AddJsonBody(PrintTaskSheetRequest);
                return client.Execute(request);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
