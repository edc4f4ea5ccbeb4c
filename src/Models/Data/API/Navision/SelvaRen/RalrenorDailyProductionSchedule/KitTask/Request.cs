/*
 * Records the kitting of an item for a production-schedule task. TaskKitRequest describes a
 * quantity moved from one location and bin to another, with the user, unit, reason and a bulk
 * barcode, and Send sends it as JSON to the task's kit URL.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.KitTask
{
    public class Request : ApiRequest
    {
        public TaskKitRequest TaskKitRequest { get; set; }
        public Request(TaskKitRequest taskKitRequest)
        {
            TaskKitRequest = taskKitRequest;
        }
        /// <summary>
        /// The task ID in the URL comes from this argument and is independent of
        /// TaskKitRequest.TaskID in the body.
        /// </summary>
        public IRestResponse Send(string taskID)
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                var request = new RestRequest(ApiConnection.Navision_RalrenorDailyProductionSchedule_Task_Kit.URL.Replace("{taskID}", taskID), ApiConnection.Navision_RalrenorDailyProductionSchedule_Task_Kit.Method);
                request.Parameters.Add(ApiConnection.AuthorizationParameter);
                request.RequestFormat = DataFormat.Json;
                request.Timeout = ApiConnection.Timeout;
                request.AddJsonBody(TaskKitRequest);
                return client.Execute(request);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// It has the same fields as PickItemRequest, with TaskID in place of OrderNo and LineNo and an
    /// added BulkBarcode.
    /// </summary>
    public class TaskKitRequest
    {
        public string TaskID { get; set; }
        public string Username { get; set; }
        public string FromLocation { get; set; }
        public string FromBin { get; set; }
        public string ToLocation { get; set; }
        public string ToBin { get; set; }
        public string ItemNo { get; set; }
        public string Description { get; set; }
        public decimal Quantity { get; set; }
        public string UnitOfMeasure { get; set; }
        public string Reason { get; set; }
        public string BulkBarcode { get; set; }
    }
}
