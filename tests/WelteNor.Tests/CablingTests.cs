/*
 * Drives the Cabling Warehouse production-order pick through a Session. Orders are scanned into a
 * list, and their components are picked bin by bin. Each test then checks the screen text and the
 * live data's stock and picked counts. Open does the shared setup, so each test starts with its
 * orders already listed.
 */
using System.Linq;
using Xunit;

namespace WelteNor.Tests
{
    public class CablingTests
    {
        /// <summary>
        /// Orders are scanned in the order given. Case may differ between scans, as with po-2001
        /// and PO-2002.
        /// </summary>
        static Session Open(params string[] orders)
        {
            var s = new Session();
            s.Expect("=== Pick Production Order ===", "menu Cabling Warehouse", "tap PickProdOrder");
            foreach (var order in orders) s.Run("enter scannerEntry " + order);
            return s;
        }

        [Fact]
        public void Job26_PickEveryComponentOfTheListedOrders()
        {
            using var s = Open("po-2001", "PO-2002");
            Assert.Contains("3. PO-2002 | 2002-KIT | 1", s.Run("show"));
            s.Expect("1. PO-2002 | 2001-KIT | 1", "click list 1");
            // Bin and item are scanned in lower or mixed case with a trailing space. Once both
            // match, the quantity prompt with its "(max of 1)" appears.
            s.Expect("(max of 1)", "click Pick Orders", "enter scannerEntry a-01-01 ", "enter scannerEntry ce310a");
            s.Expect("1003-MAG", "answer 1");
            s.Expect("(max of 1)", "enter scannerEntry A-01-02", "enter scannerEntry CE313A");
            s.Run("answer 1");
            // The Complete alert is waited for rather than expected, since it comes up after the
            // answer to the last quantity.
            s.WaitFor("-- alert \"Complete\": There are no more items to pick");
            s.Run("answer OK");
            // Once every listed component is picked, the Pick Orders button is disabled on the
            // returned screen.
            Assert.Contains("[button ButtonPickOrders \"Pick Orders\"] (disabled)", s.WaitFor("=== Pick Production Order ==="));
            Assert.DoesNotContain("PO-2002", s.Run("show"));
            // One unit each of 1002-BLK and 1003-MAG ends up on RAWPRDFLR. A-01-02 is left with 24
            // of 1003-MAG.
            Assert.Equal(1, s.Stock("RAWPRDFLR", "1002-BLK"));
            Assert.Equal(1, s.Stock("RAWPRDFLR", "1003-MAG"));
            Assert.Equal(24, s.Stock("A-01-02", "1003-MAG"));
            // Only PO-2002's components count as picked, each to its full quantity. Every other
            // component stays at zero.
            Assert.All(s.Live.ProdOrderComponents, c => Assert.Equal(c.ProdOrderNo == "PO-2002" ? c.Quantity : 0, c.Picked));
        }

        [Fact]
        public void ComponentsNoBinHoldsKeepTheOrderListed()
        {
            using var s = Open("PO-2002");
            // Removing every 1003-MAG stock line leaves no bin for that component, which brings
            // the NO INVENTORY AVAILABLE alert. The change is made under a lock on s.Live while
            // the app is running.
            lock (s.Live) s.Live.Stock.RemoveAll(x => x.ItemNo == "1003-MAG");
            s.Expect("(max of 1)", "click Pick Orders", "enter scannerEntry A-01-01", "enter scannerEntry ce310a");
            s.Expect("-- alert \"NO INVENTORY AVAILABLE\"", "answer 1");
            s.Run("answer OK");
            // The order is still listed because not all of its components were picked.
            Assert.Contains("1. PO-2002 | 2001-KIT | 1", s.WaitFor("=== Pick Production Order ==="));
        }

        [Fact]
        public void AnOrderAlreadyListedOrUnknownIsNotAdded()
        {
            using var s = Open("PO-2001");
            // The lower-case rescan of an order already listed is refused.
            s.Expect("-- alert \"ALREADY IN LIST\"", "enter scannerEntry po-2001");
            s.Run("answer OK");
            // PO-9999 is not in the data, so it is refused with NOT AVAILABLE.
            s.Expect("-- alert \"NOT AVAILABLE\"", "enter scannerEntry PO-9999");
            var screen = s.Run("answer OK");
            // After both refusals exactly one order row remains.
            Assert.Single(screen.Split('\n'), l => l.Contains(". PO-"));
        }

        [Fact]
        public void WrongBinAndWrongItemPickNothing()
        {
            using var s = Open("PO-2002");
            // B-02-02 is not the bin asked for, so nothing is picked.
            s.Expect("-- alert \"WRONG BIN\"", "click Pick Orders", "enter scannerEntry B-02-02");
            s.Run("answer OK");
            s.Expect("-- alert \"INCORRECT ITEM\"", "enter scannerEntry A-01-01", "enter scannerEntry ce311a");
            // After INCORRECT ITEM the screen goes back to asking for an item.
            Assert.Contains("(Scan Item)", s.Run("answer OK"));
            // An empty floor stock for 1002-BLK shows that neither error moved stock.
            Assert.Equal(0, s.Stock("RAWPRDFLR", "1002-BLK"));
        }
    }
}
