/*
 * Manages the current user's active transfers. It loads them, asks for confirmation before
 * deleting one, deletes confirmed ones and creates new ones from bin contents. Each call builds an
 * endpoint Request and runs its blocking Send on the thread pool. Results reach the view through
 * the events and the Transfers and SpinnerText properties, not through return values. Search,
 * DeleteConfirmed and CreateTransfer all read the login response from the application properties,
 * so a login must be stored there before they run.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using WelteNor.Models;
using WelteNor.Models.Data.API.Navision.SelvaRen.Locations.Bins.Contents;
using WelteNor.Models.Data.API.AlmeviaARS.Endpoints.Transfer.GetTransferListByUserActive;
using WelteNor.Models.Data.API.AlmeviaARS.Tables;
using Xamarin.Forms;

namespace WelteNor.ViewModels.WarehouseContentPages.Transfers
{
    public class TransfersFromBinViewModel : BaseViewModel
    {
        /// <summary>
        /// Raised when Search ends after its request returns, whether or not the list loaded, so
        /// the view can end its refresh state.
        /// </summary>
        public delegate void DataRefreshedAction();
        public event DataRefreshedAction DataRefreshed;

        /// <summary>
        /// Raised by the delete command so the view can ask for confirmation; the transfer is
        /// removed only when DeleteConfirmed is called.
        /// </summary>
        public delegate void DeletingTransferAction(Transfer transfer);
        public event DeletingTransferAction DeletingTransfer;

        public delegate void DeletingTransferFailedAction(Transfer transfer);
        public event DeletingTransferFailedAction DeletingTransferFailed;

        public delegate void CreatingTransferFailedAction(Transfer transfer);
        public event CreatingTransferFailedAction CreatingTransferFailed;

        private string spinnerText;
        public string SpinnerText
        {
            get
            {
                return spinnerText;
            }
            set
            {
                SetProperty(ref spinnerText, value);
            }
        }

        private List<Transfer> transfers;
        private string searchText = "";
        public string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {
                SetProperty(ref searchText, value);
            }
        }

        public string CameraIcon { get { return "\uf030"; } }

        public List<Transfer> Transfers
        {
            get
            {
                return transfers;
            }
            set
            {
                SetProperty(ref transfers, value);
            }
        }
        public Command DeleteTransferCommand { get; private set; }
        /// <summary>
        /// Only forwards the transfer to DeletingTransfer subscribers, and swallows any exception a
        /// handler throws.
        /// </summary>
        void Delete(Transfer transfer)
        {
            try
            {
                DeletingTransfer?.Invoke(transfer);
            }
            catch (Exception ex)
            {
                
            }
            
        }
        public Command RefreshCommand { get; private set; }
        string statusText;

        public async Task DeleteConfirmed(Transfer transfer)
        {
            try
            {
                var req = new Models.Data.API.AlmeviaARS.Endpoints.Transfer.DeleteTransfer.Request(transfer);
                var response = await Task.Run(() => req.Send());
                // Search runs before the status check, so the list reloads whether or not the
                // delete worked. The throw below then sends a missing or non-OK response to
                // DeletingTransferFailed.
                await Search();
                if(response == null || response.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception();
                }
            }
            catch (Exception ex)
            {
                DeletingTransferFailed?.Invoke(transfer);
            }
            
        }
        
        public TransfersFromBinViewModel()
        {
            // The command parameter is cast to Transfer, so passing any other type makes the
            // command throw.
            DeleteTransferCommand = new Command((object param) => Delete((Transfer)param));
            RefreshCommand = new Command(async() => await Search());
        }
        public async Task Search()
        {
            IsBusy = true;

            // Cleared first so the old list disappears while the request is in flight; it stays
            // null if loading fails.
            Transfers = null;

            // A missing "loginResponse" key throws here, before IsBusy is reset or DataRefreshed
            // is raised.
            var login_response = (Models.Authenticate.Response)Xamarin.Forms.Application.Current.Properties["loginResponse"];

            Models.Data.API.AlmeviaARS.Endpoints.Transfer.GetTransferListByUserActive.Request r = new Models.Data.API.AlmeviaARS.Endpoints.Transfer.GetTransferListByUserActive.Request(login_response.Username.ToUpper());

            IRestResponse resp = await Task.Run(() =>
            {
                return r.Send();
            });

            if (resp == null)
            {
                IsBusy = false;
                DataRefreshed?.Invoke();
                return;

            }

            if (resp.StatusCode != HttpStatusCode.OK)
            {
                IsBusy = false;
                DataRefreshed?.Invoke();
                return;
            }

            try
            {

                // Newest first by RecordID: IDs 3, 7 and 5 come back as 7, 5, 3. A body that
                // deserializes to null makes OrderByDescending throw; the catch absorbs this and
                // Transfers stays null.
                Transfers =  JsonConvert.DeserializeObject<List<Transfer>>(resp.Content).OrderByDescending(t=>t.RecordID).ToList();
            }
            catch (Exception ex)
            {
                IsBusy = false;
            }
            finally
            {
                IsBusy = false;
                DataRefreshed?.Invoke();
            }

        }

        public async Task CreateTransfer(QtyPart qtyPart, decimal inputDecimal)
        {
            IsBusy = true;

            // Shown while the request runs, and cleared on every outcome below.
            this.SpinnerText = $"Creating transfer for {inputDecimal} of {qtyPart.ItemNo}";

            var login_response = (Models.Authenticate.Response)Xamarin.Forms.Application.Current.Properties["loginResponse"];

            // The transfer is built from the selected bin contents line plus the given quantity;
            // the user name is used as stored, not upper-cased as in Search.
            Transfer t = new Transfer(login_response.Username, qtyPart.ItemNo, qtyPart.ItemDescription, inputDecimal, qtyPart.UOM, qtyPart.Location, qtyPart.BinCode);

            Models.Data.API.AlmeviaARS.Endpoints.Transfer.CreateTransfer.Request r = new Models.Data.API.AlmeviaARS.Endpoints.Transfer.CreateTransfer.Request(t);

            IRestResponse resp = await Task.Run(() =>
            {
                return r.Send();
            });

            if (resp == null)
            {
                IsBusy = false;
                this.SpinnerText = "";
                CreatingTransferFailed?.Invoke(t);
                return;

            }

            // Only 201 Created counts as success, so 200 OK is treated as a failure. A successful
            // create does not reload Transfers.
            if (resp.StatusCode != HttpStatusCode.Created)
            {
                this.SpinnerText = "";
                IsBusy = false;
                CreatingTransferFailed?.Invoke(t);
                return;
            }

            this.SpinnerText = "";
            IsBusy = false;
        }


    }
}
