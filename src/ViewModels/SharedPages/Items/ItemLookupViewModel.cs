/*
 * Backs an item lookup page where an item is found by cross reference, entered either by scanner
 * or by keyboard, and can then have a pallet tag printed. Search sends SearchText and raises one
 * of three outcomes by result count: NoResults, a single match stored in Item (which raises
 * ItemSelected), or MultipleResults with the list. SwitchVisibility swaps which entry field is
 * visible and swaps the button glyph to match. GetPalletTagsPrintersNames fetches the printer list
 * for the user to pick from, and PrintPalletTag sends the chosen printer, the item number and the
 * logged-in user name.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using WelteNor.Models;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.Models.Data.API.Navision.SelvaRen.Items.PrintPalletTag;
using GetPalletTagsPrinters = WelteNor.Models.Data.API.AlmeviaARS.Endpoints.PalletTagsPrinters.GetPalletTagsPrinters;
using WelteNor.Models.Data.API.AlmeviaARS.Tables;
using Xamarin.Forms;
using ByCrossReference = WelteNor.Models.Data.API.Navision.SelvaRen.Items.ByCrossReference;

#endregion

namespace WelteNor.ViewModels.SharedPages.Items
{
    public class ItemLookupViewModel : BaseViewModel
    {
        public delegate void NoResultsAction();

        public delegate void MultipleResultsAction(List<Item> Items);

        public delegate void ItemSelectedAction();

        private string searchText = "";

        private string spinnerText;

        private bool keyboardEntryVisible;

        private List<Item> items;

        private Item item;

        private bool detailsVisible;

        public string SearchText
        {
            set => SetProperty(ref searchText, value);
            get => searchText;
        }

        private bool scannerEntryVisible = true;

        public bool ScannerEntryVisible
        {
            set => SetProperty(ref scannerEntryVisible, value);
            get => scannerEntryVisible;
        }

        public bool KeyboardEntryVisible
        {
            set => SetProperty(ref keyboardEntryVisible, value);
            get => keyboardEntryVisible;
        }

        /// <summary>
        /// Starts as the same glyph that SwitchVisibility sets for scanner mode, which matches
        /// ScannerEntryVisible starting true.
        /// </summary>
        private string buttonText = "\uF02A";

        public string ButtonText
        {
            set => SetProperty(ref buttonText, value);
            get => buttonText;
        }

        public string SpinnerText
        {
            set => SetProperty(ref spinnerText, value);
            get => spinnerText;
        }

        public string CameraIcon => "\U0000F030";

        public List<Item> Items
        {
            set => SetProperty(ref items, value);
            get => items;
        }

        /// <summary>
        /// DetailsVisible follows whether an item is set, and it is updated before the item itself
        /// changes.
        /// </summary>
        public Item Item
        {
            set
            {
                if (value == null)
                    DetailsVisible = false;
                else
                    DetailsVisible = true;

                SetProperty(ref item, value);

                if (value != null)
                    ItemSelected?.Invoke();
            }
            get => item;
        }

        public bool DetailsVisible
        {
            set => SetProperty(ref detailsVisible, value);
            get => detailsVisible;
        }

        /// <summary>
        /// Each read of this property builds a new Command; the two visibility flags are flipped
        /// together, so only one entry field shows at a time.
        /// </summary>
        public Command SwitchVisibility => new Command(() =>
        {
            ScannerEntryVisible = !ScannerEntryVisible;
            KeyboardEntryVisible = !KeyboardEntryVisible;

            if (ScannerEntryVisible)
                ButtonText = "\U0000F02A";
            else
                ButtonText = "\U0000F11C";
        });


        public event NoResultsAction NoResults;

        public event MultipleResultsAction MultipleResults;

        public event ItemSelectedAction ItemSelected;

        /// <summary>
        /// Unlike the other searches in these view models, a failure here never throws: a null
        /// response, a status other than 200 or bad JSON just clears IsBusy and returns with no
        /// event raised.
        /// </summary>
        public async Task Search()
        {
            IsBusy = true;

            Items = null;

            Item = null;

            var request = new ByCrossReference.Request(SearchText);

            // SearchText is cleared only after it has been captured in the request, which readies
            // the entry for the next scan while the call runs.
            SearchText = "";

            var response = await Task.Run(() => request.Send());

            if (response == null)
            {
                IsBusy = false;
                return;
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                IsBusy = false;
                return;
            }

            try
            {
                var hhArr = JsonConvert.DeserializeObject<List<Item>>(response.Content);
                Items = hhArr;
            }
            catch (Exception e)
            {
                IsBusy = false;
                return;
            }
            finally
            {
                IsBusy = false;
            }

            // The three count checks are separate ifs, and exactly one matches. For example, two
            // matches raise MultipleResults, while one match is assigned to Item, whose setter
            // shows the details and raises ItemSelected.
            if (Items != null)
            {
                if (Items.Count == 0)
                    NoResults?.Invoke();


                if (Items.Count == 1)
                    Item = Items.First();


                if (Items.Count > 1)
                    MultipleResults?.Invoke(Items);
            }
        }

        public async Task<List<string>> GetPalletTagsPrintersNames()
        {
            IsBusy = true;

            var request = new GetPalletTagsPrinters.Request();

            var response = await Task.Run(() => request.Send());

            if (response == null)
            {
                IsBusy = false;
                throw new Exception();
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                IsBusy = false;
                throw new Exception();
            }

            // Each printer record is reduced to its Printer name for the picker.
            var res = JsonConvert.DeserializeObject<List<Pallet_Tags_Printers>>(response.Content);


            IsBusy = false;

            return res.Select(t => t.Printer).ToList();
        }

        public async Task PrintPalletTag(string printer, string itemNo)
        {
            IsBusy = true;

            // The user name comes from the login response kept in the application properties under
            // loginResponse, and it is uppercased before it is sent.
            var username = ((WelteNor.Models.Authenticate.Response) Application.Current.Properties["loginResponse"]).Username.ToUpper();

            var par = new PrintPalletTagRequest
            {
                Printer = printer,
                ItemNo = itemNo,
                Username = username
            };

            var request = new Request(par);

            var response = await Task.Run(() => request.Send(itemNo));

            if (response == null)
            {
                IsBusy = false;
                throw new Exception("No response");
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                IsBusy = false;
                throw new Exception("Status code returned was " + response.StatusDescription);
            }

            // Success means a 200 status with an empty body; any body text is taken as the
            // server's error message and thrown as is.
            if (response.Content.Length > 0)
            {
                IsBusy = false;
                throw new Exception(response.Content);
            }

            IsBusy = false;
        }
    }
}
