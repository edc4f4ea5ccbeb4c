/*
 * Lists what a bin holds at a location. Request puts the location and bin into the URL template
 * and returns the raw response, and QtyPart models one content line with its item, quantity, unit
 * of measure and place.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.Locations.Bins.Contents
{
    public class QtyPart
    {
        public string ItemNo { get; set; }

        public decimal Quantity { get; set; }

        public string QuantityString
        {
            get
            {
                // Shows up to 18 decimals without trailing zeros and appends the unit, so 4.50
                // with UOM PCS becomes 4.5 PCS; a null UOM leaves only the number followed by a
                // space.
                return Quantity.ToString("0.##################") + " " + UOM;
            }
        }

        public string UOM { get; set; }

        public string ItemDescription { get; set; }

        public string BinCode { get; set; }

        public string Location { get; set; }
    }

   
    public class Request : ApiRequest
    {
        public string Location { get; set; }
        public string Bin { get; set; }


        public Request(string location, string bin)
        {
            Location = location;
            Bin = bin;
        }
        public IRestResponse Send()
        {
            try
            {
                var client = new RestClient(ApiConnection.BaseURL);
                // Location fills {location}, then Bin fills {bin}; with MAIN and A-01, both tokens
                // in the template are replaced by those values.
                var request = new RestRequest(ApiConnection.Navision_SelvaRen_Locations_Bins_Contents.URL.Replace("{location}", Location).Replace("{bin}", Bin), ApiConnection.Navision_SelvaRen_Locations_Bins_Contents.Method);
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
