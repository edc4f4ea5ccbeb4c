/*
 * Checks the Warehouse item lookup: a search by item number or cross reference, then the
 * inventory, where-used, BOM and pallet-tag views reached from the found item. Every test starts
 * from Open, which leaves the app on the Item Lookup screen.
 */
using System.Linq;
using Xunit;

namespace WelteNor.Tests
{
    public class ItemLookupTests
    {
        static Session Open()
        {
            var s = new Session();
            s.Expect("=== Item Lookup ===", "menu Warehouse", "tap ItemLookup");
            return s;
        }

        [Fact]
        public void Job9_LookUpByCrossReference()
        {
            using var s = Open();
            // A lower-case cross reference finds 1001-CYN, and the item's tiles include the pallet
            // tag.
            var screen = s.Expect("Toner cartridge cyan", "enter searchEntry ce311a");
            Assert.Contains("1001-CYN", screen);
            Assert.Contains("[tile PalletTagButton Pallet Tag:", screen);
        }

        [Fact]
        public void Job10_InventoryPerBinMatchesTheStockLines()
        {
            using var s = Open();
            s.Expect("1001-CYN", "enter searchEntry 1001-cyn");
            var screen = s.Expect("=== Inventory - 1001-CYN ===", "tap InventoryButton");
            // The row shows the location, unit and total first, then each bin with its quantity.
            // The total checks out: 40 + 30 + 15 = 85.
            Assert.Contains("YORK (EACH) | 85 | RECEIVING | 40 | A-01-01 | 30 | A-01-02 | 15", screen);
        }

        [Fact]
        public void Job11_WhereUsedListsTheParents()
        {
            using var s = Open();
            s.Expect("1001-CYN", "enter searchEntry 1001-CYN");
            // Where-used lists both kits that contain 1001-CYN.
            var screen = s.Expect("=== Item List ===", "tap WhereUsedButton");
            Assert.Contains("1. 2001-KIT", screen);
            Assert.Contains("2. 2002-KIT", screen);
        }

        [Fact]
        public void Job12_BomComponentsAndTappingOneLooksItUp()
        {
            using var s = Open();
            s.Expect("2001-KIT", "enter searchEntry 2001-KIT");
            var screen = s.Expect("=== BOM Components ===", "tap BomButton");
            Assert.Contains("3. 3001-BOX | 1 | Shipping box, large", screen);
            // Selecting a BOM row opens that component back in Item Lookup.
            s.Expect("Shipping box, large", "select list 3");
            Assert.Contains("=== Item Lookup ===", s.Driver.Screen());
        }

        [Fact]
        public void Job13_PalletTagPrintedOnTheChosenPrinter()
        {
            using var s = Open();
            s.Expect("1002-BLK", "enter searchEntry CE310A");
            // The printer sheet offers PRN-WH-01 and PRN-PK-02 but not PRN-OLD.
            var sheet = s.Expect("-- action sheet \"CHOOSE PRINTER\": [PRN-WH-01] [PRN-PK-02] [CANCEL]", "tap PalletTagButton");
            Assert.DoesNotContain("PRN-OLD", sheet);
            s.Expect("-- alert \"PRINTED\"", "answer PRN-PK-02");
            var job = Assert.Single(s.Live.PrintLog);
            // The print log records the job kind, the chosen printer, the item and the logged-in
            // user.
            Assert.Equal(("PalletTag", "PRN-PK-02", "1002-BLK", "JDOE"), (job.Kind, job.Printer, job.Subject, job.Username));
        }

        [Fact]
        public void SearchOutcomes()
        {
            using var s = Open();
            s.Expect("-- alert \"NO RESULTS\"", "enter searchEntry nothing");
            s.Run("answer OK");
            // An empty search raises no alert at all.
            var screen = s.Run("enter searchEntry");
            Assert.DoesNotContain("-- alert", screen);
            // A search that matches more than one item shows an item list. Choosing row 2 then
            // opens 1002-BLK.
            screen = s.Expect("=== Item List ===", "enter searchEntry toner-pair");
            Assert.Contains("2. 1002-BLK", screen);
            s.Expect("Toner cartridge black", "select list 2");
        }
    }
}
