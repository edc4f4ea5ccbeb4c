/*
 * Fetches the overview figures by sending a Request on a background thread and deserializing the
 * JSON body into OverViewPageResults. GetData returns null when there is no response, when the
 * status is not 200 OK, or when deserialization throws. IsBusy is true while the call runs and is
 * reset on each of these paths.
 */
using System;
using System.Threading.Tasks;
using WelteNor.Models.Data.API.Navision.SelvaRen.OverViewPageData;
using RestSharp;
using System.Net;
using Xamarin.Essentials;
using Xamarin.Forms;



namespace WelteNor.ViewModels
{
    public class OverviewViewModel : BaseViewModel
    {

        public async Task<OverViewPageResults> GetData()
        {

            IsBusy = true;

            Request r = new Request();

            // Send is a blocking call, so it runs on the thread pool and the caller's thread stays
            // free while awaiting it.
            IRestResponse resp = await Task.Run(() =>
            {
                return r.Send();
            });

            if (resp == null)
            {
                IsBusy = false;
                return null;

            }

            if (resp.StatusCode != HttpStatusCode.OK)
            {
                IsBusy = false;
                return null;
            }

            try
            {


                return Newtonsoft.Json.JsonConvert.DeserializeObject<OverViewPageResults>(resp.Content);
            }
            catch (Exception ex)
            {
                IsBusy = false;
                return null;

            }
            finally
            {
                // The finally block also clears IsBusy after a successful deserialization, which
                // has no reset of its own.
                IsBusy = false;
            }

        }


    }

    /// <summary>
    /// All twelve figures are string properties, filled from matching names in the JSON body.
    /// </summary>
    public class OverViewPageResults
    {

        public string BulkToPull { get; set; }
        public string FgToPutAway { get; set; }
        public string NIBReview { get; set; }
        public string BulkRushToPull { get; set; }
        public string RecToPutAway { get; set; }
        public string OrdersToPick { get; set; }
        public string OrdersToPack { get; set; }
        public string OrdersToShip { get; set; }
        public string OrdersOnHold { get; set; }
        public string TasksToKit { get; set; }
        public string RushesToKit { get; set; }
        public string TasksOnHold { get; set; }


    }
}
