/*
 * Fetches the sales orders waiting to be picked with a bodyless call to a fixed URL that carries
 * only the shared authorization parameter.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.SalesHeader.OrdersToPick
{
    public class Request : ApiRequest
    {
        public IRestResponse Send()
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                var request = new RestRequest(ApiConnection.Navision_SalesHeader_OrdersToPick.URL, ApiConnection.Navision_SalesHeader_OrdersToPick.Method);
                request.Parameters.Add(ApiConnection.AuthorizationParameter);
                request.RequestFormat = DataFormat.Json;
                request.Timeout = ApiConnection.Timeout;
                return client.Execute(request);
            }
            catch (Exception)
            {
                // Null signals an exception; an unsuccessful HTTP status still arrives as a
                // response object.
                return null;
            }
        }
    }
}
