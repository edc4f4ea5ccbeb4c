/*
 * Fetches the component list of one production order in one blocking call, using the connection
 * held by the ApiRequest base class.
 */
using RestSharp;
using System;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.ProductionOrder.ComponentsToPick
{
    public class Request : ApiRequest
    {
        public IRestResponse Send(string prodOrderNo)
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                // The order number replaces {prodOrderNo} exactly as given, without escaping.
                var request = new RestRequest(ApiConnection.Navision_SelvaRen_ProductionOrder_ComponentsToPick.URL.Replace("{prodOrderNo}", prodOrderNo), ApiConnection.Navision_SelvaRen_ProductionOrder_ComponentsToPick.Method);
                request.Parameters.Add(ApiConnection.AuthorizationParameter);
                request.RequestFormat = DataFormat.Json;
                request.Timeout = ApiConnection.Timeout;
                return client.Execute(request);
            }
            catch (Exception)
            {
                // Exceptions become null; the caller treats null like a non-OK status.
                return null;
            }
        }
    }
}
