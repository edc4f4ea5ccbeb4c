/*
 * Runs one pull step of a kitting task: the user first confirms the bin, by typing or by camera
 * scan, and then scans an item barcode. The view model's Search sorts the scan into correct,
 * incorrect or error. The page then confirms or rejects the item, asks for a quantity and calls
 * Kit or Replacement on the view model. When a pull uses up the last child task's full quantity,
 * the page also creates a header and prints a task sheet, marks the kit complete or moves
 * multi-kits, and removes the page below this one so the final pop goes back two levels.
 * FocusTextBox reads the BinNull and BinValidated flags it shares with the view model to decide
 * which entry gets the cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using WelteNor.Interfaces;
using WelteNor.Models.Data;
using WelteNor.ViewModels.WarehouseContentPages.PullBulk;
using WelteNor.ViewModels.PackingContentPages.MoveKit;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using Exception = System.Exception;

namespace WelteNor.Views.WarehouseContentPages.PullBulk
{
    public partial class PullBulkPage : ContentPage
    {
        /// <summary>
        /// Passed in by the constructor and also used as the BindingContext, so its SearchText,
        /// BinText, BinNull and BinValidated values drive the two entries.
        /// </summary>
        PullBulkViewModel vm;
        readonly App app = (App)Application.Current;

        /// <summary>
        /// Taken from the running App and read in KeyboardToolbarItem_Clicked to choose between
        /// hiding and showing the on-screen keyboard.
        /// </summary>
        ISoftwareKeyboardService _softwarekeyboardservice;

        public PullBulkPage(PullBulkViewModel _vm)
        {
            InitializeComponent();

            _softwarekeyboardservice = app.Softwarekeyboardservice;

            // https://wallpapersite.com/wallpapers/abstract/dark/
            this.BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";

            vm = _vm;
            BindingContext = vm;


            // Appearing fires each time the page is shown, so focus is reset and the item is
            // reloaded on every return to this page, not only the first.
            this.Appearing += ItemLookupPage_Appearing;
            // Only searchEntry is hooked here, so it is the entry recorded in _currententry for
            // the keyboard toolbar button.
            searchEntry.Focused += ExtendedEntry_Focused;

            NotInBinButton.Title = "Not In Bin";
            NotInBinButton.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
            NotInBinButton.FontSize = "18";
            // The button shows a single glyph built from this code point and drawn with the font
            // family set above; tapping it runs NotInBinAsync.
            NotInBinButton.Value = char.ConvertFromUtf32(0xf53E);
            NotInBinButton.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(async () => { await NotInBinAsync(NotInBinButton); }) });

            // The title is set once, so vm.CallingPage must already be set before the page is
            // built; any CallingPage not listed below keeps the default title.
            SetPageTitle();
        }

        private void SetPageTitle()
        {
            if (vm.CallingPage == CallingPage.Kitting)
                this.Title = "Pull Component";
            else if (vm.CallingPage == CallingPage.MultiKit)
                this.Title = "Pull Component";
            else if (vm.CallingPage == CallingPage.PullingBulk)
                this.Title = "Pull Bulk";
            else if (vm.CallingPage == CallingPage.Replacements)
                this.Title = "Pull Replacement";
        }

        /// <summary>
        /// A false result from vm.NotInBin is turned into an exception, so a false result and a
        /// thrown error both show the same alert and refocus the entry; only success pops the page.
        /// </summary>
        private async Task NotInBinAsync(ContentView contentView)
        {
            await Helper.VibrateButtonClick(contentView);

            try
            {
                bool res = await vm.NotInBin();
                if (!res) { throw new Exception(); }
                await this.Navigation.PopAsync();
            }
            catch (Exception)
            {
                await this.DisplayAlert("ERROR", "Error creating Shipping_Picking_Exclusions", "OK");
                FocusTextBox();
            }
        }


        private async void ItemLookupPage_Appearing(object sender, EventArgs e)
        {
            FocusTextBox();
            await vm.LoadItemAsync();
        }

        private async void Entry_Completed(object sender, EventArgs e)
        {
            await Search();
        }

        /// <summary>
        /// Empty search text only refocuses. Otherwise vm.Search classifies the scan, and the
        /// result decides whether to reject, ask for confirmation, kit or replace.
        /// </summary>
        async Task Search()
        {
            if(vm.SearchText.Length == 0){
                FocusTextBox();
                return;
            }

            // The scanned text is kept as the bulk barcode only when the task's posting group
            // contains "LCFGRM". Other tasks pass an empty string to Kit. It is read before
            // vm.Search runs.
            string bulkBarcode = vm.SearchText;
            if (!vm.Task.InvPostingGroup.Contains("LCFGRM"))
                bulkBarcode = "";

            SearchResult sr = await vm.Search();

            if (sr == SearchResult.Error)
            {
                await this.DisplayAlert("ERROR", "Error getting item by cross reference", "OK");
                FocusTextBox();
            }
            else if (sr == SearchResult.IncorrectItem)
            {

                // This is what we call bulk kitting
                string line;
                // In bulk kitting, a mismatch can be overridden and kitted anyway. That means
                // every PullingBulk task, and Kitting or MultiKit tasks in an "LCFGRM" posting
                // group. All other cases fall to the else branch, where a mismatch is only
                // reported.
                if (vm.CallingPage == CallingPage.PullingBulk ||
                    (vm.CallingPage == CallingPage.Kitting && vm.Task.InvPostingGroup.Contains("LCFGRM")) ||
                    (vm.CallingPage == CallingPage.MultiKit && vm.Task.InvPostingGroup.Contains("LCFGRM")))
                {
                    if (vm.MatchingItems == null || vm.MatchingItems.Count == 0)
                        line = "Could not determine item number. The expected item was " + vm.Task.ItemNo + ". Do you want to continue?";
                    else
                    {
                        line = "You scanned ";
                        foreach(Item item in vm.MatchingItems)
                            line += item.No + " or ";
                        // Strips the trailing " or " (4 characters). For matches A1 and B2 the
                        // text goes from "You scanned A1 or B2 or " to "You scanned A1 or B2". The
                        // list is non-empty here, so at least one " or " was added.
                        line = line.Substring(0, line.Length - 4);
                        line += ". The expected item was " + vm.Task.ItemNo + ". Do you want to continue?";
                    }

                    if (await this.DisplayAlert("INCORRECT ITEM", line, "YES", "NO"))
                    {
                        await KitItem(bulkBarcode);
                    }
                    else
                    {
                        FocusTextBox();
                    }
                }

                else
                {
                    // A non-overridable mismatch only shows which items were scanned and which was
                    // expected, then sends the cursor back to the entry.
                    if (vm.MatchingItems == null || vm.MatchingItems.Count == 0)
                        line = "Could not determine item number. The expected item was " + vm.Task.ItemNo + ".";
                    else
                    {
                        line = "You scanned ";
                        foreach (Item item in vm.MatchingItems)
                            line += item.No + " or ";
                        line = line.Substring(0, line.Length - 4);
                        line += ". The expected item was " + vm.Task.ItemNo + ".";
                    }

                    await this.DisplayAlert("INCORRECT ITEM", line, "OK");
                    FocusTextBox();
                }
            }
            else if (sr == SearchResult.CorrectItem)
            {
                // The three kitting modes go to KitItem and Replacements goes to Replacement. Any
                // other CallingPage does nothing on a correct scan.
                if (vm.CallingPage == CallingPage.Kitting || vm.CallingPage == CallingPage.PullingBulk || vm.CallingPage == CallingPage.MultiKit)
                {
                    await KitItem(bulkBarcode);
                }
                else if (vm.CallingPage == CallingPage.Replacements)
                {
                    await Replacement();
                }
            }
        }

        /// <summary>
        /// Asks for a quantity and, for MultiKit, a task sheet scan, then posts the pull through
        /// vm.Kit. When the pull finishes the last child task in full, it runs the completion steps
        /// for the calling mode. Exceptions caught in those steps are held in the shared exception
        /// variable and mapped to an error code for the alert switch.
        /// </summary>
        async Task KitItem(string bulkBarcode)
        {
            object exception = null;

            // Prompt user for quantity
            bool inputValid = false;
            decimal inputDecimal = 0;
            while (!inputValid)
            {
                // The allowed maximum is the smaller of QtyToKit and AvailableInFirstBin. For
                // QtyToKit 10 and 6.5 available, max is 6.5, and "0.##" shows it as "6.5" with no
                // trailing zeros.
                decimal max = vm.Task.QtyToKit;
                if(vm.Task.AvailableInFirstBin < max)
                    max = vm.Task.AvailableInFirstBin;

                // The prompt repeats until the value is above 0 and no more than max. Cancel
                // returns null and leaves without posting anything.
                string input = await this.DisplayPromptAsync("HOW MANY?", "Enter quantity you are kitting (max of " + max.ToString("0.##") + ")", "OK", "CANCEL", keyboard: Keyboard.Numeric, placeholder: "");

                // BAIL IF NOT VALID
                if (input == null)
                {
                    await this.DisplayAlert("USER CANCELED OPERATION", "", "OK");
                    FocusTextBox();
                    return;
                }
                // Empty or unparsable input becomes 0, which fails the range test, so the prompt
                // simply appears again.
                if (input == "")
                {
                    input = "0";
                }
                if (!decimal.TryParse(input, out inputDecimal)) inputDecimal = 0;
                if (inputDecimal > 0 && inputDecimal <= Convert.ToDecimal(max))
                {
                    inputValid = true;
                }
            }

            if (inputDecimal == decimal.Zero)
                return;


            if (vm.CallingPage == CallingPage.MultiKit)
            {
                bool scannedTaskValid = false;
                while (!scannedTaskValid)
                {
                    // The scan must equal ReferencedTaskID exactly, or the prompt repeats. Cancel
                    // aborts before vm.Kit is called, so nothing is posted.
                    string scannedID = await this.DisplayPromptAsync(vm.Task.ReferencedTaskID ?? "", "Scan task sheet (" + vm.Task.ReferencedTaskID + ")", "OK", "CANCEL", keyboard: Keyboard.Numeric, placeholder: "");

                    // BAIL IF NOT VALID
                    if (scannedID == null)
                    {
                        await this.DisplayAlert("USER CANCELED OPERATION", "", "OK");
                        FocusTextBox();
                        return;
                    }
                    if(scannedID == vm.Task.ReferencedTaskID)
                        scannedTaskValid = true;
                }
            }


            // PULL COMPONENT / BULK KITTING

            string ex = await vm.Kit(bulkBarcode, inputDecimal);
            // vm.Kit reports failure as a non-empty message rather than an exception. On failure
            // the page stays open for another try.
            if (ex.Length > 0)
            {
                await this.DisplayAlert("ERROR", ex, "OK");
                FocusTextBox();
                return;
            }

            // This runs only when this pull used the whole remaining QtyToKit of the last bulk
            // child task. Header creation and sheet printing run at the same time. Awaiting
            // WhenAll rethrows only the first failure, so when both fail, only one of them is
            // reported.
            if (vm.LastBulkChildTask && vm.Task.QtyToKit == inputDecimal)
            {
                // Create parent header and Print Task Sheet
                int multiTaskError = 0;
                try
                {
                    var tasks = new List<Task>();
                    tasks.Add(vm.CreateHeader());
                    tasks.Add(vm.PrintTaskSheet());
                    await Task.WhenAll(tasks);
                }
                catch (CreateHeaderException headerEx) { exception = headerEx; multiTaskError = 1; }
                catch (PrintTaskSheetException printEx) { exception = printEx; multiTaskError = 2; }
                catch (Exception unknownEx) { exception = unknownEx; multiTaskError = 3; }

                // Any failure shows an alert and returns without popping, so the page stays open
                // and the later completion steps are skipped.
                switch (multiTaskError)
                {
                    case 1:
                        {
                            CreateHeaderException err = (CreateHeaderException)exception;
                            await this.DisplayAlert("ERROR", "Error creating packaging task header: " + err.Message, "OK");
                            return;
                        }
                    case 2:
                        {
                            PrintTaskSheetException err = (PrintTaskSheetException)exception;
                            await this.DisplayAlert("ERROR", "Error printing task sheet: " + err.Message, "OK");
                            return;
                        }
                    case 3:
                        {
                            await this.DisplayAlert("ERROR", "Unknown error", "OK");
                            return;
                        }
                    default: { exception = null; } break;
                }
            }

            // Removing the page just under this one makes the PopAsync at the end land two levels
            // back.
            if (vm.LastChildTask && vm.Task.QtyToKit == inputDecimal && vm.CallingPage == CallingPage.PullingBulk)
            {
                // Return to Bulk Derivation Page
                this.Navigation.RemovePage(this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 2]);
            }
            else if (vm.LastChildTask && vm.Task.QtyToKit == inputDecimal && vm.CallingPage == CallingPage.Kitting)
            {
                string temp = null;

                // Cancel returns null, and null or empty text repeats the prompt, so a destination
                // bin must be scanned to get past this point.
                while (temp == null || temp.Length == 0)
                {
                    temp = await this.DisplayPromptAsync("KIT LOCATION", "Scan destination bin", "OK", "CANCEL", keyboard: Keyboard.Text, placeholder: "");
                }

                int multiTaskError = 0;
                try {
                    // A KitComplete failure is shown, but the flow still continues. The page below
                    // is removed and this page pops either way.
                    await vm.KitComplete(temp);
                } catch (KitCompleteException kitEx) { exception = kitEx; multiTaskError = 1; }
                catch (Exception unknownEx) { exception = unknownEx; multiTaskError = 2; }
                switch (multiTaskError)
                {
                    case 1:
                        KitCompleteException kitComplete = (KitCompleteException)exception;
                        await this.DisplayAlert("ERROR", "Error setting kit complete: " + kitComplete.Message, "OK");
                        break;
                    case 2:
                        await this.DisplayAlert("ERROR", "Unknown error", "OK");
                        break;
                    default: exception = null; break;
                }

                // Go Back to Kit Main
                this.Navigation.RemovePage(this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 2]);
            }

            else if (vm.LastChildTask && vm.Task.QtyToKit == inputDecimal && vm.CallingPage == CallingPage.MultiKit)
            {
                int multiTaskError = 0;
                try
                {
                    // MultiKit completes each child with the fixed bin "TEMP". The real
                    // destination is asked for only when the last multi task finishes, below.
                    await vm.KitComplete("TEMP");
                }
                catch (KitCompleteException kitEx) { exception = kitEx; multiTaskError = 1; }
                catch (Exception unknownEx) { exception = unknownEx; multiTaskError = 2; }
                switch (multiTaskError)
                {
                    case 1:
                        KitCompleteException kitComplete = (KitCompleteException)exception;
                        await this.DisplayAlert("ERROR", "Error setting kit complete: " + kitComplete.Message, "OK");
                        break;
                    case 2:
                        await this.DisplayAlert("ERROR", "Unknown error", "OK");
                        break;
                    default: exception = null; break;
                }

            }

            // Runs when the last multi task's component is pulled in full.
            if (vm.LastMultiTask && vm.Task.QtyToKit == inputDecimal && vm.CallingPage == CallingPage.MultiKit)
            {
                String input = null;

                // As in the Kitting branch, the prompt cannot be cancelled and repeats until a
                // non-empty bin is entered.
                while (input == null || input.Length == 0)
                {
                    input = await this.DisplayPromptAsync("KIT LOCATION", "Scan destination bin", "OK", "CANCEL", keyboard: Keyboard.Text, placeholder: "");
                }

                int moveError = 0;
                try
                {
                    // Every parent task is moved to the uppercased bin, one after another. An
                    // exception stops the loop, so the remaining tasks are not moved. The error is
                    // shown, and the counter is still cleared and the navigation still trimmed.
                    foreach(string taskNumber in vm.MultiTaskParentTaskNumbers)
                        await vm.MoveKit(taskNumber, input.ToUpper());
                } catch (MoveKitException moveKitEx) { exception = moveKitEx; moveError = 1; }
                catch (Exception unknownEx) { exception = unknownEx; moveError = 2; }
                switch (moveError)
                {
                    case 1:
                        MoveKitException moveKit = (MoveKitException)exception;
                        await this.DisplayAlert("ERROR", "Error moving kit: " + moveKit.Message, "OK");
                        break;
                    case 2:
                        await this.DisplayAlert("ERROR", "Unknown error", "OK");
                        break;
                    default: break;
                }

                // Clear Multi Task counter
                vm.ClearMultiTaskListTrigger();
                // Go Back to Kit Main
                this.Navigation.RemovePage(this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 2]);
            }


            // Returns to the previous page, or two levels back when a completion branch above
            // removed the page below.
            await this.Navigation.PopAsync();
        }

        /// <summary>
        /// Uses the same quantity prompt and limits as KitItem, then posts through vm.Replacement.
        /// An error message from it is shown, but the page pops whether or not the replacement
        /// succeeded.
        /// </summary>
        async Task Replacement()
        {
            // Prompt user for quantity
            bool inputValid = false;
            decimal inputDecimal = default(decimal);
            while (!inputValid)
            {
                decimal max = vm.Task.QtyToKit;
                if (vm.Task.AvailableInFirstBin < max)
                    max = vm.Task.AvailableInFirstBin;

                string input = await this.DisplayPromptAsync("HOW MANY?", "Enter quantity (max of " + max.ToString("0.##") + ")", "OK", "CANCEL", keyboard: Keyboard.Numeric, placeholder: "");

                // BAIL IF NOT VALID
                if (input == null)
                {
                    await this.DisplayAlert("USER CANCELED OPERATION", input, "OK");
                    FocusTextBox();
                    return;
                }
                if (input == "")
                {
                    input = "0";
                }
                if (!decimal.TryParse(input, out inputDecimal)) inputDecimal = 0;
                // The upper limit is the smaller of QtyToKit and AvailableInFirstBin, worked out
                // on every pass of the loop.
                if (inputDecimal > 0 && inputDecimal <= Convert.ToDecimal(max))
                {
                    inputValid = true;
                }
            }

            if (inputDecimal == decimal.Zero)
                return;
            else
            {
                string ex = await vm.Replacement(inputDecimal);
                if (ex.Length > 0)
                {
                    await this.DisplayAlert("ERROR", ex, "OK");
                }
                await this.Navigation.PopAsync();
            }
        }


        /// <summary>
        /// Fills SearchText from a camera scan and then follows the same Search path as typed
        /// input. An empty scan result does nothing, and any exception clears SearchText.
        /// </summary>
        async void Button_Clicked_2(object sender, EventArgs e)
        {
            try
            {
                await Helper.VibrateButtonClick(sender);

                string bulkBarcode = await DependencyService.Get<IQrScanningService>().ScanAsync();

                if (bulkBarcode == "") {
                    return;
                }

                vm.SearchText = bulkBarcode;
                await Search();
            }

            catch (Exception)
            {
                vm.SearchText = "";
            }
        }

        /// <summary>
        /// Holds the last focused ExtendedEntry. It stays null until a focus event arrives, and the
        /// toolbar button does nothing while it is null.
        /// </summary>
        ExtendedEntry _currententry;
        private void ExtendedEntry_Focused(object sender, FocusEventArgs e)
        {
            _currententry = sender as ExtendedEntry;
        }

        private void KeyboardToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (_currententry is null)
            {
                return;
            }

            if (_softwarekeyboardservice.IsKeyboardVisible)
            {
                _currententry.HideKeyboard();
            }
            else
            {
                _currententry.ShowKeyboard();
            }
        }

        /// <summary>
        /// The bin is trimmed and compared case-insensitively with FirstBinWithAvailableInventory.
        /// A match sets BinValidated and clears BinNull, so FocusTextBox then moves the cursor to
        /// the search entry.
        /// </summary>
        private async void binEntry_Completed(object sender, EventArgs e)
        {
            vm.BinText = vm.BinText.Trim();

            if (vm.BinText.ToUpper() == vm.Task.FirstBinWithAvailableInventory.ToUpper())
            {
                vm.BinValidated = true;
                vm.BinNull = false;
                await Task.Delay(100);
                FocusTextBox();
            }
            else
            {
                // A wrong bin leaves both flags as they were, so FocusTextBox clears the bin entry
                // again while BinNull is still true.
                await this.DisplayAlert("WRONG BIN", "The bin location scanned was invalid. You scanned " + vm.BinText + ".", "OK");
                FocusTextBox();
            }
        }



        /// <summary>
        /// Camera version of binEntry_Completed. It uses the same case-insensitive comparison but
        /// does not trim the scanned text. An empty result is ignored, and an exception clears
        /// BinText.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Helper.VibrateButtonClick(sender);

                string bulkBarcode = await DependencyService.Get<IQrScanningService>().ScanAsync();

                if (bulkBarcode == "") {
                    return;
                }

                vm.BinText = bulkBarcode;

                if (vm.BinText.ToUpper() == vm.Task.FirstBinWithAvailableInventory.ToUpper())
                {
                    vm.BinValidated = true;
                    vm.BinNull = false;
                    await Task.Delay(10);
                    FocusTextBox();
                }
                else
                {
                    await this.DisplayAlert("WRONG BIN", "The bin location scanned was invalid", "OK");
                    FocusTextBox();
                }
            }
            catch (Exception)
            {
                vm.BinText = "";
                return;
            }
        }


        /// <summary>
        /// The two flags are checked separately. If both were true, the search entry would be
        /// focused last and keep the cursor. If neither is true, no entry is focused and no text is
        /// cleared.
        /// </summary>
        void FocusTextBox()
        {
            if (vm.BinNull)
            {
                vm.BinText = "";
                binEntry.Focus();
            }
            if (vm.BinValidated)
            {
                vm.SearchText = "";
                searchEntry.Focus();
            }
        }
    }
}
