/*
 * Exercises the Shipping sales-order pick: choose an order, pick each line by bin, item and
 * quantity, unpick an overpicked line, and report an empty bin. Open(order) selects that row of
 * the order list. Row 1 is SO-1001 and row 2 is SO-1002.
 */
using System.Linq;
using Xunit;

namespace WelteNor.Tests
{
    public class PickTests
    {
        static Session Open(int order)
        {
            var s = new Session();
            s.Expect("2. SO-1002", "menu Shipping", "tap PickProdOrder");
            s.Expect("=== Items To Pick ===", $"select list {order}");
            return s;
        }

        [Fact]
        public void Job23_PickingEveryLineMovesStockAndTakesTheOrderOff()
        {
            using var s = Open(1);
            s.Expect("(max of 5)", "select list 1", "enter binEntry a-01-01", "enter searchEntry ce311a");
            s.Expect("5 / 5 | 1001-CYN", "answer 5");
            s.Expect("(max of 2)", "select list 2", "enter binEntry A-01-01", "enter searchEntry 1002-BLK");
            s.Run("answer 2");
            var screen = s.WaitFor("=== Order List ===");
            Assert.DoesNotContain("SO-1001", screen);
            // Picking moves stock from A-01-01 to SHIPPING, 5 of each item, leaving 25 of 1001-CYN
            // in A-01-01.
            Assert.Equal(5, s.Stock("SHIPPING", "1001-CYN"));
            Assert.Equal(5, s.Stock("SHIPPING", "1002-BLK"));
            Assert.Equal(25, s.Stock("A-01-01", "1001-CYN"));
            // A fully picked order gets warehouse status 3 and leaves the order list.
            Assert.Equal(3, s.Live.SalesOrders[0].WareHouseStatus);
        }

        [Fact]
        public void Job24_UnpickAnOverpickedLineIntoABin()
        {
            using var s = Open(2);
            s.Expect("=== Unpick Item ===", "select list 2");
            // The inventory view shows stock per bin before a bin is chosen for the unpicked
            // items.
            s.Expect("A-01-01 | 20", "tap InventoryButton");
            s.Run("back");
            s.Expect("(max of 2)", "enter binEntry b-02-02");
            // Unpicking 2 into B-02-02 lowers the line's picked count to 1 and SHIPPING to 1, and
            // raises B-02-02 to 12.
            s.Run("answer 2");
            s.WaitFor("=== Items To Pick ===");
            Assert.Equal(1, s.Live.SalesLines.Single(l => l.SalesOrderNo == "SO-1002" && l.ItemNo == "1002-BLK").QuantityPicked);
            Assert.Equal(12, s.Stock("B-02-02", "1002-BLK"));
            Assert.Equal(1, s.Stock("SHIPPING", "1002-BLK"));
        }

        [Fact]
        public void Job25_NotInBinOffersTheNextBin()
        {
            using var s = Open(1);
            s.Expect("=== Pick Item ===", "select list 1");
            s.Run("tap NotInBinButton");
            s.WaitFor("0 / 5 | 1001-CYN | Toner cartridge cyan | A-01-02");
            // Not In Bin logs an exclusion for the order, item and bin. The line then suggests
            // A-01-02 instead.
            Assert.Equal(("SO-1001", "1001-CYN", "A-01-01"), (s.Live.Exclusions.Last().SalesOrder, s.Live.Exclusions.Last().Part, s.Live.Exclusions.Last().Bin));
        }

        [Fact]
        public void WrongBinWrongItemAndTooMany()
        {
            using var s = Open(1);
            s.Expect("-- alert \"WRONG BIN\"", "select list 1", "enter binEntry b-02-02");
            s.Run("answer OK");
            s.Expect("-- alert \"INCORRECT ITEM\"", "enter binEntry a-01-01", "enter searchEntry 1002-BLK");
            s.Run("answer OK");
            s.Expect("(max of 5)", "enter searchEntry 1001-CYN");
            // Answering 6, above the max of 5, brings the prompt back, and no stock moves.
            Assert.Contains("-- prompt \"HOW MANY?\"", s.Run("answer 6"));
            Assert.Equal(0, s.Stock("SHIPPING", "1001-CYN"));
        }
    }
}
