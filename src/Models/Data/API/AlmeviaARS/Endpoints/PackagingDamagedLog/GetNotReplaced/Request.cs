/*
 * Fetches the packaging damaged log entries from the not-replaced endpoint with a bodyless call
 * built from the shared connection settings, and returns the raw RestSharp response for the caller
 * to parse.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.AlmeviaARS.Endpoints.PackagingDamagedLog.GetNotReplaced
{
    public class Request : ApiRequest
    {
        public IRestResponse Send()
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                var request = new RestRequest(ApiConnection.AlmeviaARS_PackagingDamagedLog_GetNotReplaced.URL, ApiConnection.AlmeviaARS_PackagingDamagedLog_GetNotReplaced.Method);
                request.Parameters.Add(ApiConnection.AuthorizationParameter);
                request.RequestFormat = DataFormat.Json;
                // RestSharp reads this request timeout in milliseconds.
                request.Timeout = ApiConnection.Timeout;
                
               return client.Execute(request);
            }
            catch (Exception)
            {
                // Null only when building or sending throws; Execute reports transport failures
                // and HTTP errors inside the returned response, so callers must check both.
                return null;
            }
        }
    }
}
