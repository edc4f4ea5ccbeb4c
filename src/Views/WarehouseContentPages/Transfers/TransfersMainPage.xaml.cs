/*
 * Runs a two-tab stock transfer screen, with one tab for picking items up from a bin and one for
 * putting them into a bin, each with its own view model. Searches run when the page appears and
 * whenever the selected tab changes. The from-bin results decide whether the to-bin tab is shown.
 * An empty to-bin result sends the user back to the from-bin tab, and the bin reported by the
 * to-bin view model sets that tab's title.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelteNor.ViewModels.WarehouseContentPages.Transfers;

namespace WelteNor.Views.WarehouseContentPages.Transfers
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TransfersMainPage : TabbedPage
	{
        private TransfersFromBinPage transfersFromBinPage;
        private TransfersFromBinViewModel _fromBinVm = new TransfersFromBinViewModel();
        private TransfersToBinPage transfersToBinPage;
        private TransfersToBinViewModel _vm = new TransfersToBinViewModel();
        public TransfersMainPage ()
		{
			InitializeComponent ();
            transfersFromBinPage = new TransfersFromBinPage(_fromBinVm);
            transfersToBinPage = new TransfersToBinPage(_vm);
            this.Children.Add(transfersFromBinPage);
            this.Children.Add(transfersToBinPage);
            // Handlers are hooked up only after both tabs are in Children, so the handlers always
            // work on tabs that already exist.
            _vm.DataRefreshed += _vm_DataRefreshed;
            _fromBinVm.DataRefreshed += _fromBinVm_DataRefreshed;
            _vm.BinSet += _vm_BinSet;
            CurrentPageChanged += TransfersMainPage_CurrentPageChanged;
            this.Appearing += TransfersMainPage_Appearing;
        }

        private async void TransfersMainPage_Appearing(object sender, EventArgs e)
        {
            await _fromBinVm.Search();
        }

        private void _fromBinVm_DataRefreshed()
        {
            // With no from-bin transfers, the to-bin tab is removed; later data adds it back at
            // the end.
            if(_fromBinVm.Transfers == null || _fromBinVm.Transfers.Count == 0)
            {
                this.Children.Remove(transfersToBinPage);
                return;
            }
            // This check stops repeated refreshes with data from adding the tab twice.
            if(!this.Children.Contains(transfersToBinPage))
            {
                this.Children.Add(transfersToBinPage); 
            }
        }

        private void _vm_DataRefreshed()
        {
            if(_vm.Transfers == null || _vm.Transfers.Count == 0)
            {
                // Setting CurrentPage raises CurrentPageChanged, which then runs the from-bin
                // search.
                this.CurrentPage = transfersFromBinPage;
            }
        }

        private void _vm_BinSet(string binCode)
        {
            // An empty code gives "TO BIN"; a code such as "A01" gives "TO A01".
            if(binCode == "")
            {
                transfersToBinPage.Title = "TO BIN";
                return;
            }
            transfersToBinPage.Title = "TO "+binCode;
        }

        private async void TransfersMainPage_CurrentPageChanged(object sender, EventArgs e)
        {
            if (CurrentPage == transfersToBinPage)
            {
                await _vm.Search(null);
            }
            else if (CurrentPage == transfersFromBinPage)
            {
                await _fromBinVm.Search();
            }
        }
    }
}
