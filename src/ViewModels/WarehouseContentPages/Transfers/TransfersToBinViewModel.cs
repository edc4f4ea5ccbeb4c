/*
 * Runs a screen that lists the current user's active transfers, validates a destination bin, and
 * posts transfers into it. Search fetches the user's transfer list and can narrow the displayed
 * rows to given items. SearchBin turns the typed bin code into Bin, and SearchItem resolves a
 * cross-reference to items before calling Search with them. Row selection and TransferAll depend
 * on Bin being set first. Outcomes are reported through events rather than exceptions, and posting
 * or deleting re-runs Search so the list reflects the server.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelteNor.Models.Data.API.AlmeviaARS.Endpoints.Transfer.PostTransfer;
using Xamarin.Forms;
using WelteNor.Models.Data.API.AlmeviaARS.Tables;
using Newtonsoft.Json;
using System.Net;
using System.Linq;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using RestSharp;

namespace WelteNor.ViewModels.WarehouseContentPages.Transfers
{
    public class TransfersToBinViewModel : BaseViewModel
    {
        #region PROPERTIES

        private string spinnerText;
        public string SpinnerText
        {
            get { return spinnerText; }
            set
            {
                SetProperty(ref spinnerText, value);
            }
        }

        public string CameraIcon => "\uF030";

        private List<Transfer> transfers;
        public List<Transfer> Transfers
        {
            get { return transfers; }
            set
            {
                // Only an empty list clears Bin, and null does not. Clearing goes through the Bin
                // setter, so BinValidated becomes false, BinNull becomes true and BinSet receives
                // an empty string.
                SetProperty(ref transfers, value);

                if (value != null && value.Count == 0)
                {
                    Bin = null;
                }
            }
        }

        private List<Transfer> transfersToDisplay;
        public List<Transfer> TransfersToDisplay
        {
            get { return transfersToDisplay; }
            set
            {
                SetProperty(ref transfersToDisplay, value);
            }
        }

        private Transfer selectedTransfer;
        public Transfer SelectedTransfer
        {
            get { return selectedTransfer; }
            set
            {
                SetProperty(ref selectedTransfer, value);

                // Without a validated bin the selection is stored but no event fires and it is not
                // reset. With a bin, TransferSelected fires and the reset to null re-enters the
                // setter harmlessly.
                if (value != null && BinValidated)
                {
                    TransferSelected?.Invoke(value);
                    SelectedTransfer = null;
                }
            }
        }

        /// <summary>
        /// The list spans 3 rows while no bin is set and 2 once a bin is validated; the BinNull and
        /// BinValidated setters switch it.
        /// </summary>
        private int listViewRowSpan = 3;
        public int ListViewRowSpan
        {
            get { return listViewRowSpan; }
            set
            {
                SetProperty(ref listViewRowSpan, value);
            }
        }

        private bool filtered;
        public bool Filtered
        {
            get { return filtered; }
            set
            {
                SetProperty(ref filtered, value);
            }
        }

        private bool binNull = true;
        public bool BinNull
        {
            get { return binNull; }
            set
            {
                SetProperty(ref binNull, value);

                // Only a true value changes the span. Setting false leaves it to BinValidated.
                if (value)
                {
                    ListViewRowSpan = 3;
                }
            }
        }

        private bool binValidated = false;
        public bool BinValidated
        {
            get { return binValidated; }
            set
            {
                SetProperty(ref binValidated, value);

                if (value)
                {
                    ListViewRowSpan = 2;
                }
            }
        }

        private Bin bin;
        public Bin Bin
        {
            get { return bin; }
            set
            {
                // BinValidated and BinNull are always set to opposite values here, and BinSet
                // receives the bin code or an empty string.
                SetProperty(ref bin, value);

                if (value == null)
                {
                    BinValidated = false;
                    BinNull = true;
                    BinSet?.Invoke("");
                }
                else
                {
                    BinValidated = true;
                    BinNull = false;
                    BinSet?.Invoke(value.Code);
                }
            }
        }

        /// <summary>
        /// Used only as the location for the bin lookup in SearchBin. TransferAll posts to
        /// Bin.LocationCode instead.
        /// </summary>
        private string locationCode = "YORK";

        private string binText = "";
        public string BinText
        {
            get { return binText; }
            set
            {
                SetProperty(ref binText, value);
            }
        }

        private string searchText = "";
        public string SearchText
        {
            get { return searchText; }
            set
            {
                SetProperty(ref searchText, value);
            }
        }

        #endregion

        #region COMMANDS

        public Command DeleteTransferCommand { get; private set; }
        public Command RefreshCommand { get; private set; }

        /// <summary>
        /// Deleting only raises DeletingTransfer so the view can confirm. The server call happens
        /// in DeleteConfirmed. Exceptions from handlers are caught and ignored.
        /// </summary>
        private void Delete(Transfer transfer)
        {
            try
            {
                DeletingTransfer?.Invoke(transfer);
            }
            catch (Exception ex)
            {

            }
        }

        #endregion

        #region MVVM ACTIONS

        /// <summary>
        /// errorMessage defaults to null, so the selection and delete events can be raised with the
        /// transfer alone.
        /// </summary>
        public delegate void TransferAction(Transfer transfer, string errorMessage = null);
        public event TransferAction DeletingTransfer, DeletingTransferFailed, TransferSelected;
        public event TransferAction PostingTransferFailed;

        public delegate void EmptyAction();
        public event EmptyAction DataRefreshed, ErrorGettingBin, ErrorGettingItem, ErrorGettingTransferList, NoTransfersInList;

        public delegate void BinCodeAction(string binCode);
        public event BinCodeAction BinNotFound, BinBlocked, BinSet;

        public delegate void CrossRefAction(string crossRef);
        public event CrossRefAction ItemNotFound;

        #endregion

        public TransfersToBinViewModel()
        {
            // The command parameter must be a Transfer, or the cast throws. RefreshCommand calls
            // Search without items, which removes any item filter.
            DeleteTransferCommand = new Command(param => Delete((Transfer)param));
            RefreshCommand = new Command(async () => await Search());
        }

        #region TRANSFER LIST

        /// <summary>
        /// With no items, every transfer is sorted by RecordID descending and shown. With items,
        /// Transfers still holds the full sorted list, but TransfersToDisplay keeps only transfers
        /// whose ItemNo matches an item's No ignoring case. RecordIDs 5(A), 7(B), 9(A) with items
        /// [A] give Transfers 9, 7, 5 and display 9, 5. A repeated item adds its matches twice.
        /// </summary>
        public async Task Search(List<Item> items = null)
        {
            IsBusy = true;
            // Null here does not clear Bin, because the setter only reacts to an empty list.
            Transfers = null;
            TransfersToDisplay = null;
            Filtered = false;

            Models.Authenticate.Response loginResponse = (Models.Authenticate.Response)Xamarin.Forms.Application.Current.Properties["loginResponse"];

            WelteNor.Models.Data.API.AlmeviaARS.Endpoints.Transfer.GetTransferListByUserActive.Request request = new WelteNor.Models.Data.API.AlmeviaARS.Endpoints.Transfer.GetTransferListByUserActive.Request(loginResponse.Username.ToUpper());

            IRestResponse response = await Task.Run(() => { return request.Send(); });

            // DataRefreshed is raised before ErrorGettingTransferList on both early failures.
            if (response == null)
            {
                IsBusy = false;
                DataRefreshed?.Invoke();
                ErrorGettingTransferList?.Invoke();
                return;
            }
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                IsBusy = false;
                DataRefreshed?.Invoke();
                ErrorGettingTransferList?.Invoke();
                return;
            }

            try
            {
                List<Transfer> transfers = JsonConvert.DeserializeObject<List<Transfer>>(response.Content);

                if (items == null)
                {
                    Transfers = transfers.OrderByDescending(a => a.RecordID).ToList();
                    TransfersToDisplay = Transfers;

                    // An empty list also clears Bin through the Transfers setter. The return still
                    // runs the finally block, which raises DataRefreshed.
                    if (Transfers.Count == 0)
                    {
                        NoTransfersInList?.Invoke();
                        return;
                    }
                }
                else
                {
                    List<Transfer> transfersForItems = new List<Transfer>();

                    foreach (Item item in items)
                    {
                        transfersForItems.AddRange(from transfer in transfers
                                                   where transfer.ItemNo.ToUpper() == item.No.ToUpper()
                                                   select transfer);
                    }

                    Filtered = true;

                    Transfers = transfers.OrderByDescending(a => a.RecordID).ToList();

                    // The emptiness check uses the unfiltered list. When transfers exist but none
                    // match the items, TransfersToDisplay becomes empty and no event is raised.
                    if (Transfers.Count == 0)
                    {
                        NoTransfersInList?.Invoke();
                        return;
                    }
                    else
                    {
                        TransfersToDisplay = transfersForItems.OrderByDescending(a => a.RecordID).ToList();
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                // ErrorGettingTransferList fires here, then the finally block adds DataRefreshed.
                IsBusy = false;
                ErrorGettingTransferList?.Invoke();
                return;
            }
            finally
            {
                IsBusy = false;
                DataRefreshed?.Invoke();
            }
        }

        /// <summary>
        /// Posts one transfer with the given quantity, destination and reason, stamped with local
        /// time. A null response, BadRequest, or OK with a nonempty body counts as failure; the
        /// body becomes the message. Any other status falls through to the refresh below.
        /// </summary>
        public async Task MakeTransfer(Transfer transfer, decimal inputDecimal, string locationCode, string binCode, string reason)
        {
            IsBusy = true;

            TransferToPost transferToPost = new TransferToPost();

            transferToPost.Transfer = transfer;
            transferToPost.QuantityToTransfer = inputDecimal;
            transferToPost.ToLocation = locationCode;
            transferToPost.ToBin = binCode;
            transferToPost.Reason = reason;
            transferToPost.PostingDate = DateTime.Now;

            Request request = new Request(transferToPost);

            IRestResponse response = await Task.Run(() => { return request.Send(); });

            if (response == null)
            {
                IsBusy = false;
                PostingTransferFailed?.Invoke(transfer, "Response was NULL");
                return;
            }

            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                IsBusy = false;
                PostingTransferFailed?.Invoke(transfer, "Bad request");
                return;
            }

            if (response.StatusCode == HttpStatusCode.OK)
            {
                if (response.Content != null && response.Content.Length > 0)
                {
                    IsBusy = false;
                    PostingTransferFailed?.Invoke(transfer, response.Content);
                    return;
                }
            }

            // Search clears IsBusy in its own finally block, so the next line repeats that.
            await Search();
            IsBusy = false;
        }

        /// <summary>
        /// The typed code is upper-cased and the input box cleared before the lookup at
        /// locationCode. Bin is cleared first, so a failed, empty or blocked lookup leaves no bin.
        /// When several bins come back, the first is used.
        /// </summary>
        public async Task SearchBin()
        {
            IsBusy = true;
            Bin = null;

            string binCode = BinText.ToUpper();

            BinText = "";

            WelteNor.Models.Data.API.Navision.SelvaRen.Bins.Request request = new WelteNor.Models.Data.API.Navision.SelvaRen.Bins.Request(locationCode, binCode);

            IRestResponse response = await Task.Run(() => { return request.Send(); });

            if (response == null)
            {
                IsBusy = false;
                ErrorGettingBin?.Invoke();
                return;
            }
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                IsBusy = false;
                ErrorGettingBin?.Invoke();
                return;
            }

            try
            {
                List<Bin> bins = JsonConvert.DeserializeObject<List<Bin>>(response.Content);

                if (bins.Count == 0)
                {
                    BinNotFound?.Invoke(binCode);
                    return;
                }

                Bin binToUse = bins.First();

                if (binToUse.Blocked)
                {
                    BinBlocked?.Invoke(binCode);
                    return;
                }

                Bin = binToUse;
                return;
            }
            catch (Exception ex)
            {
                ErrorGettingBin?.Invoke();
            }
            finally
            {
                // Runs on every path, including the early returns above, before IsBusy is cleared
                // and DataRefreshed is raised.
                await Task.Delay(100);

                IsBusy = false;
                DataRefreshed?.Invoke();
            }
        }

        /// <summary>
        /// SearchText is sent as typed, without upper-casing, and the box is cleared first. When
        /// items are found, Search(items) raises DataRefreshed itself, and this finally block
        /// raises it again.
        /// </summary>
        public async Task SearchItem()
        {
            IsBusy = true;

            string itemToSearch = SearchText;

            SearchText = "";

            WelteNor.Models.Data.API.Navision.SelvaRen.Items.ByCrossReference.Request request = new WelteNor.Models.Data.API.Navision.SelvaRen.Items.ByCrossReference.Request(itemToSearch);

            IRestResponse response = await Task.Run(() => { return request.Send(); });

            if (response == null)
            {
                IsBusy = false;
                ErrorGettingItem?.Invoke();
                return;
            }
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                IsBusy = false;
                ErrorGettingItem?.Invoke();
                return;
            }

            try
            {
                List<Item> items = JsonConvert.DeserializeObject<List<Item>>(response.Content);

                if (items.Count == 0)
                {
                    ItemNotFound?.Invoke(itemToSearch);
                    return;
                }

                // Narrows the displayed rows to transfers of the found items. Transfers still
                // holds the user's full list.
                await Search(items);
                return;
            }
            catch (Exception ex)
            {
                ErrorGettingItem?.Invoke();
            }
            finally
            {
                IsBusy = false;
                DataRefreshed?.Invoke();
            }
        }

        #endregion

        #region DELETE TRANSFER

        /// <summary>
        /// The list is refreshed before the response is checked, so it updates whether or not the
        /// delete succeeded. A null or non-OK response throws into the catch, which raises
        /// DeletingTransferFailed.
        /// </summary>
        public async Task DeleteConfirmed(Transfer transfer)
        {
            try
            {
                WelteNor.Models.Data.API.AlmeviaARS.Endpoints.Transfer.DeleteTransfer.Request request = new WelteNor.Models.Data.API.AlmeviaARS.Endpoints.Transfer.DeleteTransfer.Request(transfer);

                IRestResponse response = await Task.Run(() => { return request.Send(); });

                await Search();

                if (response != null)
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        //SUCCESS. CONTINUE AS NORMAL
                        return;
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                else
                {
                    throw new Exception();
                }
            }
            catch (Exception ex)
            {
                //ERROR HANDLING DELETING
                DeletingTransferFailed?.Invoke(transfer);
            }
        }

        #endregion

        #region TRANSFER ALL

        /// <summary>
        /// Expects Transfers and Bin to be set. It walks the full Transfers list, not
        /// TransfersToDisplay, so a filter does not limit what is moved.
        /// </summary>
        public async Task TransferAll()
        {
            Models.Authenticate.Response loginResponse = (Models.Authenticate.Response)Xamarin.Forms.Application.Current.Properties["loginResponse"];

            string username = loginResponse.Username.ToUpper();

            IsBusy = true;

            foreach (Transfer transfer in Transfers)
            {
                // Skips a transfer only when both its FromLocation and FromBin already equal the
                // bin's. Others move their whole RemainingQuantity.
                if (transfer.FromLocation != Bin.LocationCode || transfer.FromBin != Bin.Code)
                {
                    //SET SPINNER TEXT ETC...
                    SpinnerText = "Transferring " + transfer.RemainingQuantityString + " of " + transfer.ItemNo + " to " + Bin.Code;

                    // The reason is the upper-cased username plus a 14-digit local timestamp:
                    // two-digit year, month, day, hour, minute, second and hundredths.
                    string reason = $"WAREHOUSE_TRANSFER_{username}_" + DateTime.Now.ToString(@"yyMMddHHmmssff");

                    TransferToPost transferToPost = new TransferToPost();

                    transferToPost.Transfer = transfer;
                    transferToPost.QuantityToTransfer = transfer.RemainingQuantity;
                    transferToPost.ToLocation = Bin.LocationCode;
                    transferToPost.ToBin = Bin.Code;
                    transferToPost.Reason = reason;
                    transferToPost.PostingDate = DateTime.Now;

                    //MAKE TRANSFER REQUEST AND HANDLE RESPONSES
                    Request request = new Request(transferToPost);

                    IRestResponse response = await Task.Run(() => { return request.Send(); });

                    // Only a null response, BadRequest or InternalServerError raises
                    // PostingTransferFailed. Unlike MakeTransfer, an OK response with a body is
                    // not treated as failure, and the loop goes on to the next transfer either
                    // way.
                    if (response == null)
                    {
                        PostingTransferFailed?.Invoke(transfer, "Response was NULL");
                    }
                    else
                    {
                        if (response.StatusCode == HttpStatusCode.BadRequest)
                        {
                            PostingTransferFailed?.Invoke(transfer, "Bad request");
                        }
                        else if(response.StatusCode == HttpStatusCode.InternalServerError)
                        {
                            PostingTransferFailed?.Invoke(transfer, response.ErrorMessage);
                        }
                    }
                }
            }

            // One refresh after all posts rebuilds Transfers from the server. SpinnerText is
            // cleared only after it finishes.
            await Search();

            IsBusy = false;
            SpinnerText = "";
        }

        #endregion

    }
}
