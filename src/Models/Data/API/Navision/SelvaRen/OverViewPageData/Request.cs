/*
 * Fetches the data for the overview page with a bodyless call to a fixed endpoint URL, returning
 * the raw response or null if building or sending threw.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.OverViewPageData
{
    public class Request : ApiRequest
    {
        public IRestResponse Send()
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                var request = new RestRequest(ApiConnection.Navision_GetOverViewPageData.URL, ApiConnection.Navision_GetOverViewPageData.Method);
                request.Parameters.Add(ApiConnection.AuthorizationParameter);
                request.RequestFormat = DataFormat.Json;
                request.Timeout = ApiConnection.Timeout;
                // A failed HTTP call still returns a response, so check StatusCode before using
                // Content.
                return client.Execute(request);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
