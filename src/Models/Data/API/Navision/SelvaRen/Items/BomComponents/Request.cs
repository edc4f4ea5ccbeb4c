/*
 * Requests the bill-of-materials components of one item; the item number given to the constructor
 * is put into the endpoint's URL template when Send runs.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.Items.BomComponents
{
    public class Request : ApiRequest
    {
        public string ItemNo { get; set; }

        public Request(string itemNo)
        {
            ItemNo = itemNo;
        }

        public IRestResponse Send()
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                // Every {no} token in the template becomes ItemNo, so ItemNo A100 puts A100 there;
                // a null ItemNo removes the token, since string.Replace treats a null replacement
                // as empty.
                var request = new RestRequest(ApiConnection.Navision_SelvaRen_Items_BomComponents.URL.Replace("{no}", ItemNo), ApiConnection.Navision_SelvaRen_Items_BomComponents.Method);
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
