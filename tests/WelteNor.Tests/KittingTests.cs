/*
 * Covers the Custom Packaging kitting and Move Kit screens. Tasks are chosen singly or by scanning
 * several, each component is pulled by bin, item and quantity, and the kit is then given a
 * location. Open answers the replacements alert that comes up first. The default NO leads to the
 * task list, while YES, as in Job21, leads to the replacements. Row and Pull find list rows by
 * their text, not by position.
 */
using System.Linq;
using Xunit;

namespace WelteNor.Tests
{
    public class KittingTests
    {
        static Session Open(string replacements = "NO")
        {
            var s = new Session();
            s.Expect("-- alert \"REPLACEMENTS NEEDED\"", "menu Custom Packaging", "tap Kitting");
            s.Run($"answer {replacements}");
            return s;
        }

        /// <summary>The number of the list row that shows the text.</summary>
        static int Row(string screen, string text) =>
            int.Parse(screen.Split('\n').First(l => l.Contains(text)).Trim().Split('.')[0]);

        /// <summary>Pulls one component from the components list; answers the task sheet prompt when asked.</summary>
        static void Pull(Session s, string item, string bin, int quantity, string taskSheet = null)
        {
            // The screen is read only once the item's row is on it, so that Row can find the row.
            var screen = s.WaitFor($"| {item} |");
            // The row is found by "0 / quantity | item", meaning none pulled yet of the quantity
            // asked. For example, Pull(s, "1001-CYN", "a-01-01", 2) looks for "0 / 2 | 1001-CYN".
            s.Expect("=== Pull Component ===", $"select list {Row(screen, $"0 / {quantity} | {item}")}");
            s.Expect("-- prompt \"HOW MANY?\"", $"enter binEntry {bin}", $"enter searchEntry {item}");
            s.Run($"answer {quantity}");
            // With several tasks, each pull is followed by a prompt naming the task sheet to scan.
            // The answer must be that task's number.
            if (taskSheet != null) s.Expect($"Scan task sheet ({taskSheet})", "show");
            if (taskSheet != null) s.Run($"answer {taskSheet}");
        }

        [Fact]
        public void Job19_KitASingleTaskThenItCanMove()
        {
            using var s = Open();
            s.Expect("=== Components To Pull ===", "select list 1");
            Pull(s, "1001-CYN", "a-01-01", 2);
            Pull(s, "1002-BLK", "a-01-01", 2);
            // After the last component is pulled, the app asks where the kit is put.
            s.Expect("-- prompt \"KIT LOCATION\"", "show");
            s.Run("answer k-02");
            s.WaitFor("=== Single Task ===");
            // The task is marked kit complete, and the answer k-02 is stored upper-cased as the
            // header's bin.
            Assert.True(s.Live.FindTask("10003").KitComplete);
            Assert.Equal("K-02", s.Live.Headers.Single(h => h.Task_ID == "10003").Bin);
            // A completed task no longer appears in the single task list after a refresh.
            Assert.DoesNotContain("10003", s.Run("toolbar Refresh"));
            s.Run("answer NO");
            // The completed task is then offered in Move Kit.
            s.Expect("10003", "menu Custom Packaging", "tap MoveKit");
        }

        [Fact]
        public void Job20_KitTwoTasksTogetherAndMoveThem()
        {
            using var s = Open();
            s.Run("tab MULTIPLE TASKS");
            s.Expect("10004", "enter searchEntry 10003", "enter searchEntry 10004");
            s.Expect("=== Components To Pull ===", "tap ContinueButton");
            // The pulls alternate between the two tasks. Each pull names the task sheet it belongs
            // to, 10003 or 10004.
            Pull(s, "1002-BLK", "a-01-01", 2, "10003");
            Pull(s, "1003-MAG", "a-01-02", 3, "10004");
            Pull(s, "1001-CYN", "a-01-01", 3, "10004");
            Pull(s, "1001-CYN", "a-01-01", 2, "10003");
            s.Expect("-- prompt \"KIT LOCATION\"", "show");
            s.Run("answer k-01");
            s.WaitFor("=== MULTIPLE TASKS ===");
            Assert.DoesNotContain("10004", s.Driver.Screen());
            // Both tasks share the one kit location K-01.
            Assert.All(new[] { "10003", "10004" }, id => Assert.Equal("K-01", s.Live.Headers.Single(h => h.Task_ID == id).Bin));
            Assert.True(s.Live.FindTask("10004").KitComplete);
        }

        [Fact]
        public void Job21_ReplacementPulledIsRecorded()
        {
            using var s = Open("YES");
            // With YES the replacement list opens. Pulling 2 of 1002-BLK from A-01-01 logs a
            // replacement of 2 and puts 2 on RAWPRDFLR.
            s.Expect("=== Pull Replacement ===", "select list 1");
            s.Expect("-- prompt \"HOW MANY?\"", "enter binEntry a-01-01", "enter searchEntry 1002-BLK");
            s.Run("answer 2");
            var log = s.Live.DamagedLog.Single();
            Assert.Equal(2, log.Quantity_Replaced);
            Assert.True(log.Replaced);
            Assert.Equal(2, s.Stock("RAWPRDFLR", "1002-BLK"));
        }

        [Fact]
        public void Job22_MoveAKitToAnotherBin()
        {
            using var s = new Session();
            // Move Kit lists kits that already have a location, here task 10005.
            s.Expect("10005", "menu Custom Packaging", "tap MoveKit");
            s.Run("select list 1");
            // The answer is the new bin for the selected kit.
            s.Run("answer K-02");
            s.WaitFor("K-02");
            Assert.Equal("K-02", s.Live.Headers.Single(h => h.Task_ID == "10005").Bin);
        }

        [Fact]
        public void MultiTaskScanRules()
        {
            using var s = Open();
            s.Run("tab MULTIPLE TASKS");
            s.Expect("10003", "enter searchEntry 10003");
            // A task scanned a second time is refused.
            s.Expect("-- alert \"ALREADY IN LIST\"", "enter searchEntry 10003");
            s.Run("answer OK");
            // Task 10001 is refused with NOT AVAILABLE.
            s.Expect("-- alert \"NOT AVAILABLE\"", "enter searchEntry 10001");
            s.Run("answer OK");
            s.Expect("=== Components To Pull ===", "tap ContinueButton");
            var screen = s.WaitFor("| 1002-BLK |");
            s.Expect("=== Pull Component ===", $"select list {Row(screen, "1002-BLK")}");
            s.Expect("Scan task sheet (10003)", "enter binEntry a-01-01", "enter searchEntry 1002-BLK", "answer 2");
            // Scanning the sheet of a different task leaves the prompt still asking for 10003.
            Assert.Contains("Scan task sheet (10003)", s.Run("answer 10004"));
            Assert.Equal(0, s.Live.FindTask("10033").QtyKitted);
        }
    }
}
