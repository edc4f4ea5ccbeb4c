/*
 * Looks up bins by location and bin code through the bins endpoint. The constructor captures both
 * values, and Send builds the query string from them and executes the call.
 */
using System;
using RestSharp;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.Bins
{
    public class Request : ApiRequest
    {
        public string LocationCode { get; set; }

        public string Code { get; set; }

        public Request(string locationCode, string code)
        {
            LocationCode = locationCode;
            Code = code;
        }

        public IRestResponse Send()
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                // The query is appended as given: LocationCode MAIN and Code A-01 give the URL
                // plus ?LocationCode=MAIN&Code=A-01, and a null value leaves its parameter empty,
                // as in Code=.
                var request = new RestRequest(ApiConnection.Navision_SelvaRen_Bins.URL + $"?LocationCode={this.LocationCode}&Code={this.Code}", ApiConnection.Navision_SelvaRen_Bins.Method);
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
