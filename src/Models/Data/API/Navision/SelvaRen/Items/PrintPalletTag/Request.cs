/*
 * Asks the server to print a pallet tag for an item on a named printer. PrintPalletTagRequest
 * carries the item, user and printer, Request wraps it, and Send sends it as JSON to the
 * item-specific URL.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.Items.PrintPalletTag
{
    public class PrintPalletTagRequest
    {
        public string ItemNo { get; set; }
        public string Username { get; set; }
        public string Printer { get; set; }
    }

    public class Request : ApiRequest
    {
        public PrintPalletTagRequest PrintPalletTagRequest { get; set; }
        public Request(PrintPalletTagRequest printPalletTagRequest)
        {
            PrintPalletTagRequest = printPalletTagRequest;
        }
        /// <summary>
        /// The URL uses this itemNo argument while the body carries PrintPalletTagRequest.ItemNo.
        /// Nothing here keeps the two equal, so callers must pass matching values.
        /// </summary>
        public IRestResponse Send(string itemNo)
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                var request = new RestRequest(ApiConnection.Navision_SelvaRen_Items_PrintPalletTag.URL.Replace("{no}", itemNo), ApiConnection.Navision_SelvaRen_Items_PrintPalletTag.Method);
                request.Parameters.Add(ApiConnection.AuthorizationParameter);
                request.RequestFormat = DataFormat.Json;
                request.Timeout = ApiConnection.Timeout;
                request.AddJsonBody(PrintPalletTagRequest);
                return client.Execute(request);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
