/*
 * Updates an existing exclusion with a PUT. The record's RecordID fills the path, and the same
 * record is serialized as the body. A null Exclusion throws inside the try, so Send returns null.
 */
using RestSharp;
using System;

namespace WelteNor.Models.Data.API.AlmeviaARS.Endpoints.ShippingPickingExclusions.UpdateExclusion
{
    public class Request : ApiRequest
    {
        public AlmeviaARS.Tables.Shipping_Picking_Exclusions Exclusion { get; set; }

        public Request(AlmeviaARS.Tables.Shipping_Picking_Exclusions exclusion)
        {
            Exclusion = exclusion;
        }

        public IRestResponse Send()
        {
            try
            {
                RestClient restClient = new RestClient(ApiConnection.BaseURL);

                // RecordID 15 gives /turbonars/ShippingPickingExclusions/15. A record built with
                // the field-setting constructor keeps RecordID 0 unless the caller sets it, which
                // would give /0.
                RestRequest restRequest = new RestRequest(ApiConnection.AlmeviaARS_ShippingPickingExclusions_UpdateExclusion.URL.Replace("{id}", Exclusion.RecordID.ToString()), ApiConnection.AlmeviaARS_ShippingPickingExclusions_UpdateExclusion.Method);
                restRequest.Parameters.Add(ApiConnection.AuthorizationParameter);
                restRequest.RequestFormat = DataFormat.Json;
                restRequest.Timeout = ApiConnection.Timeout;
                restRequest.AddJsonBody(Exclusion);

                return restClient.Execute(restRequest);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
