/*
 * Requests the inventory of one item and defines classes shaped for such a result: an Inventory
 * holds per-location totals, and each QtyLocation breaks its total down into QtyBin entries by bin
 * code. Send puts the item number into the URL template and returns the raw response. It does not
 * build these classes, so callers deserialize into them.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;

namespace WelteNor.Models.Data.API.Navision.SelvaRen.Items.Inventory
{

    public class Inventory
    {
        public List<QtyLocation> QtyLocations { get; set; }
    }

    public class QtyBin
    {
        public string BinCode { get; set; }

        public decimal Total { get; set; }

        public string TotalString
        {
            get
            {
                // The format keeps up to 18 decimals and drops trailing zeros, so 12.500 renders
                // as 12.5 and 3.000 as 3. Digits past the 18th are rounded, and the separator
                // follows the current culture.
                return Total.ToString("0.##################");
            }
        }

        public string LocationCode { get; set; }

        public string ItemNo { get; set; }

        public string UOM { get; set; }
    }

    public class QtyLocation
    {
        public decimal Total { get; set; }

        public string LocationCode { get; set; }

        public string ItemNo { get; set; }

        public List<QtyBin> QtyBins { get; set; }

        public string TotalString
        {
            get
            {
                return Total.ToString("0.##################");
            }
        }

        public string UOM { get; set; }
    }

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
                var request = new RestRequest(ApiConnection.Navision_SelvaRen_Items_Inventory.URL.Replace("{no}", ItemNo), ApiConnection.Navision_SelvaRen_Items_Inventory.Method);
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
