/*
 * Shows the contents of one bin held by a view model and turns the view model's events into alerts
 * and navigation. Handlers are attached each time the page appears and detached when it
 * disappears, and the bin is loaded only after attaching. Bin-level failures (load error, not
 * found, blocked) show an alert and pop the page. Item-level failures show an alert and return
 * focus to the search entry. Items are searched by typed text or by a scanned code, and a reported
 * selection pops the page.
 */
using System;
using System.Collections.Generic;
using WelteNor.Interfaces;
using WelteNor.ViewModels.SharedPages.BinContents;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views.SharedPages.BinContents
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BinContentsListPage : ContentPage
	{
		BinContentsListViewModel vm;
		readonly App app = (App)Application.Current;
		/// <summary>
		/// Set only when the search entry gains focus, so it stays null until the first focus.
		/// </summary>
		ExtendedEntry _currententry;
		ISoftwareKeyboardService _softwarekeyboardservice;
		public BinContentsListPage(BinContentsListViewModel _vm)
		{
			InitializeComponent();
			_softwarekeyboardservice = app.Softwarekeyboardservice;
			Title = _vm.Location + " - " + _vm.Bin;
			BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";
			vm = _vm;
			BindingContext = vm;
			Appearing += BomComponentsListPage_Appearing;
			Disappearing += BinContentsListPage_Disappearing;
			searchEntry.Focused += SearchEntry_Focused;
			TransferAllButton.Title = "Select All";
			TransferAllButton.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
			TransferAllButton.FontSize = "18";
			TransferAllButton.Value = "\uf5fd";
			// The select-all control is driven by a tap gesture whose command vibrates the control
			// and then calls SelectAll on the view model.
			var tapGestureRecogniser = new TapGestureRecognizer();
			tapGestureRecogniser.Command = new Command(async () => { await TransferAllAsync(TransferAllButton); });
			TransferAllButton.GestureRecognizers.Add(tapGestureRecogniser);
		}

		async System.Threading.Tasks.Task TransferAllAsync(ContentView contentView)
		{
			await Helper.VibrateButtonClick(contentView);
			await vm.SelectAll();
		}

		private void BinContentsListPage_Disappearing(object sender, EventArgs e)
		{
			// These lines mirror the eight subscriptions in the Appearing handler. Without them,
			// each reappearance would add another copy of every handler and each alert would show
			// more than once.
			vm.ItemSelected -= Vm_ItemSelected;
			vm.DataRefreshed -= Vm_DataRefreshed;
			vm.ErrorGettingBin -= Vm_ErrorGettingBin;
			vm.BinNotFound -= Vm_BinNotFound;
			vm.BinBlocked -= Vm_BinBlocked;
			vm.ErrorGettingItem -= Vm_ErrorGettingItem;
			vm.ItemNotFound -= Vm_ItemNotFound;
			vm.ItemNotInList -= Vm_ItemNotInList;
		}
		private void Vm_DataRefreshed()
		{
			searchEntry.Focus();
		}

		private void SearchEntry_Focused(object sender, FocusEventArgs e)
		{
			_currententry = sender as ExtendedEntry;
		}

		/// <summary>
		/// A reported selection returns to the previous page.
		/// </summary>
		private async void Vm_ItemSelected(List<WelteNor.Models.Data.API.Navision.SelvaRen.Locations.Bins.Contents.QtyPart> QtyPart)
		{
			await Navigation.PopAsync();
		}

		private async void BomComponentsListPage_Appearing(object sender, EventArgs e)
		{
			vm.ItemSelected += Vm_ItemSelected;
			vm.DataRefreshed += Vm_DataRefreshed;
			vm.ErrorGettingBin += Vm_ErrorGettingBin;
			vm.BinNotFound += Vm_BinNotFound;
			vm.BinBlocked += Vm_BinBlocked;
			vm.ErrorGettingItem += Vm_ErrorGettingItem;
			vm.ItemNotFound += Vm_ItemNotFound;
			vm.ItemNotInList += Vm_ItemNotInList;
			// SearchBin runs after subscribing so that the events it raises, such as bin not found
			// or blocked, reach these handlers. Any other exception it throws leaves the page
			// after a generic alert.
			try
			{
				await vm.SearchBin();
			}
			catch (Exception)
			{
				await DisplayAlert("ERROR", "Could not load bin contents", "OK");
				await Navigation.PopAsync();
			}
		}

		private async void Vm_ItemNotInList(string itemNo)
		{
			await DisplayAlert("ITEM NOT IN " + vm.Bin, itemNo + " is not in " + vm.Bin, "OK");
			searchEntry.Focus();
		}

		private async void Vm_ItemNotFound(string crossRef)
		{
			await DisplayAlert("ITEM NOT FOUND", crossRef + " was not found", "OK");
			searchEntry.Focus();
		}

		private async void Vm_ErrorGettingItem()
		{
			await DisplayAlert("ERROR", "Error getting item from Navision", "OK");
			searchEntry.Focus();
		}

		private async void Vm_BinBlocked(string binCode)
		{
			await DisplayAlert("BIN BLOCKED", binCode + " is blocked", "OK");
			await Navigation.PopAsync();
		}

		private async void Vm_BinNotFound(string binCode)
		{
			await DisplayAlert("BIN NOT FOUND", binCode + " was not found", "OK");
			await Navigation.PopAsync();
		}

		private async void Vm_ErrorGettingBin()
		{
			await DisplayAlert("ERROR", "Error getting bin from Navision", "OK");
			await Navigation.PopAsync();
		}

		private void KeyboardToolbarItem_Clicked(object sender, EventArgs e)
		{
			// Before the entry has ever been focused, tapping does nothing. Otherwise the tap
			// toggles the keyboard based on the keyboard service's current visibility.
			if (_currententry != null)
			{
				if (_softwarekeyboardservice.IsKeyboardVisible)
				{
					_currententry.HideKeyboard();
				}
				else
				{
					_currententry.ShowKeyboard();
				}
			}
		}

		private async void RefreshToolbarItem_Clicked(object sender, EventArgs e)
		{
			try
			{
				// Reloading uses the same error path as the first load, so a failed refresh also
				// leaves the page.
				await vm.SearchBin();
			}
			catch (Exception)
			{
				await DisplayAlert("ERROR", "Could not load bin contents", "OK");
				await Navigation.PopAsync();
			}
		}

		private async void searchEntry_Completed(object sender, EventArgs e)
		{
			// The trimmed text is written back to the view model. Input that is empty or only
			// whitespace just refocuses the entry and runs no search.
			vm.SearchText = vm.SearchText.Trim();
			if (vm.SearchText.Length == 0)
			{
				searchEntry.Focus();
				return;
			}
			await vm.SearchItem();
		}

		private async void Button_Clicked(object sender, EventArgs e)
		{
			try
			{
				await Helper.VibrateButtonClick(sender);
				var scanResult = await DependencyService.Get<IQrScanningService>().ScanAsync();
				// A null scan result leaves the search text as it was and runs no search.
				if(scanResult == null)
				{
					return;
				}
				vm.SearchText = scanResult;
				await vm.SearchItem();
			}
			catch (Exception)
			{
				// Any exception from the vibration, the scan or the search clears the search text
				// without showing an alert.
				vm.SearchText = "";
			}
		}
	}
}
