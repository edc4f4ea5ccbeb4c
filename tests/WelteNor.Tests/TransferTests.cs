/*
 * Drives the Transfers screen through a logged-in Session, checking screen text and the live
 * Store: adding stock to the transfer list, deleting it, posting it in parts to a TO bin,
 * rejecting unknown or blocked bins and too-large quantities, and ignoring empty entries.
 */
using System.Linq;
using Xunit;

namespace WelteNor.Tests
{
    public class TransferTests
    {
        /// <summary>
        /// Each call starts fresh servers and a logged-in app on the FROM BIN view; the caller
        /// disposes it.
        /// </summary>
        static Session Open()
        {
            var s = new Session();
            s.Expect("=== FROM BIN ===", "menu Warehouse", "tap Transfers");
            return s;
        }

        [Fact]
        public void Job14_TransferFromABinJoinsTheListAndCanBeDeleted()
        {
            using var s = Open();
            s.Expect("1. 1001-CYN | 40 EACH", "tap ReceivingButton");
            s.Expect("-- prompt \"HOW MANY 1001-CYN?\"", "select list 1");
            s.Expect("1001-CYN | Toner cartridge cyan | 15  EACH from RECEIVING", "answer 15");
            // Adding a line moves no stock, so RECEIVING still holds all 40.
            Assert.Equal(40, s.Stock("RECEIVING", "1001-CYN"));
            s.Expect("-- alert \"DELETING\"", "click TransfersList 1");
            var screen = s.Run("answer YES");
            Assert.DoesNotContain("1001-CYN", screen);
            // Deleting drops the line from the screen, but the live server keeps it, flagged
            // Deleted.
            Assert.True(s.Live.Transfers.Single(t => t.ItemNo == "1001-CYN").Deleted);
        }

        [Fact]
        public void Job15_PostingPartThenTheRestMovesTheStock()
        {
            using var s = Open();
            s.Expect("1. 1002-BLK", "enter searchEntry a-01-01", "type searchEntry ce310a", "enter searchEntry", "answer 5");
            s.Expect("=== TO B-02-02 ===", "tab TO BIN", "enter binEntry b-02-02");
            s.Expect("(max of 5)", "select TransfersList 1");
            s.Expect("1002-BLK | Toner cartridge black | 3  EACH", "answer 2");
            // Posting 2 of the 5 takes them from A-01-01: 20 less 2 leaves 18, and 3 remain on the
            // line.
            Assert.Equal(18, s.Stock("A-01-01", "1002-BLK"));
            s.Expect("(max of 3)", "select TransfersList 1");
            s.Run("answer 3");
            Assert.Equal(15, s.Stock("A-01-01", "1002-BLK"));
            // The other 3 bring A-01-01 to 15, and B-02-02 ends at 15, so it held 10 before.
            Assert.Equal(15, s.Stock("B-02-02", "1002-BLK"));
            // With all 5 posted, the line leaves the TO BIN list.
            Assert.DoesNotContain("1002-BLK", s.Driver.Screen());
            s.Run("tab FROM BIN");
            Assert.Contains("2. 1002-BLK | 15 EACH", s.Expect("=== YORK - A-01-01 ===", "enter searchEntry a-01-01"));
        }

        [Theory]
        [InlineData("nope", "BIN NOT FOUND")]
        [InlineData("c-09-09", "BIN BLOCKED")]
        public void UnknownOrBlockedBin(string bin, string alert)
        {
            using var s = Open();
            s.Expect($"-- alert \"{alert}\"", $"enter searchEntry {bin}");
            s.Expect("=== FROM BIN ===", "answer OK");
            s.Run("tab TO BIN");
            s.Expect($"-- alert \"{alert}\"", $"enter binEntry {bin}");
        }

        [Fact]
        public void QuantityAboveWhatTheBinHoldsIsAskedAgain()
        {
            using var s = Open();
            s.Expect("-- prompt \"HOW MANY 1002-BLK?\"", "enter searchEntry a-01-01", "type searchEntry ce310a", "enter searchEntry");
            // 25 is more than the 20 that A-01-01 holds, so the prompt returns and no transfer is
            // stored.
            Assert.Contains("-- prompt \"HOW MANY 1002-BLK?\"", s.Run("answer 25"));
            Assert.DoesNotContain(s.Live.Transfers, t => t.ItemNo == "1002-BLK");
        }

        [Fact]
        public void EmptyEnterDoesNothing()
        {
            using var s = Open();
            var screen = s.Run("enter searchEntry");
            Assert.Contains("=== FROM BIN ===", screen);
            s.Run("tab TO BIN");
            s.Expect("=== TO B-02-02 ===", "enter binEntry b-02-02");
            // Once a TO bin is chosen, an empty search keeps it.
            Assert.Contains("=== TO B-02-02 ===", s.Run("enter searchEntry"));
            // The bin search leaves the bin entry empty, not null.
            Assert.Contains("=== TO B-02-02 ===", s.Run("enter binEntry"));
        }
    }
}
