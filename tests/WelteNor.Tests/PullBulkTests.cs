/*
 * Tests the Warehouse Pull Bulk task list. A task's components are pulled from bulk bins, task
 * sheets are printed or reprinted, and a Not In Bin report is worked through the Items Not In Bin
 * screen. Open shows the task list, the first select picks a task row, and the second picks a
 * component.
 */
using System.Linq;
using Xunit;

namespace WelteNor.Tests
{
    public class PullBulkTests
    {
        static Session Open()
        {
            var s = new Session();
            s.Expect("2. 10002 | 12/14 | ORDER", "menu Warehouse", "tap PullBulk");
            return s;
        }

        [Fact]
        public void Job16_PullingTheLastBulkKitsItCreatesTheHeaderAndPrintsTheSheet()
        {
            using var s = Open();
            s.Expect("3002-FOAM | Foam insert | B-02-01", "select list 2");
            s.Expect("=== Pull Bulk ===", "select list 1");
            // The bin and item are matched regardless of case, and the prompt's max for this
            // component is 4.
            s.Expect("-- prompt \"HOW MANY?\": Enter quantity you are kitting (max of 4)", "enter binEntry b-02-01", "enter searchEntry 3002-FOAM");
            // Answering 9, above the max, brings the prompt back.
            Assert.Contains("-- prompt \"HOW MANY?\"", s.Run("answer 9"));
            s.Run("answer 4");
            s.WaitFor("=== Task List (Pull Bulk) ===");
            // Pulling the last bulk component completes child task 10021 and moves 4 of 3002-FOAM
            // from B-02-01, leaving 96 there, to RAWPRDFLR. It also adds header 10002 and prints
            // its task sheet on PRN-WH-01.
            var child = s.Live.FindTask("10021");
            Assert.True(child.KitComplete);
            Assert.Equal(96, s.Stock("B-02-01", "3002-FOAM"));
            Assert.Equal(4, s.Stock("RAWPRDFLR", "3002-FOAM"));
            Assert.Contains(s.Live.Headers, h => h.Task_ID == "10002");
            var print = Assert.Single(s.Live.PrintLog);
            Assert.Equal(("TaskSheet", "PRN-WH-01", "10002"), (print.Kind, print.Printer, print.Subject));
        }

        [Fact]
        public void Job17_ReprintOnTheChosenPrinter()
        {
            using var s = Open();
            // Reprint lists the tasks, and the printer chosen from the sheet receives the job.
            s.Expect("1. 10003", "tap ReprintTaskSheetButton");
            s.Expect("-- action sheet \"CHOOSE PRINTER\"", "select list 1");
            s.Expect("-- alert \"PRINTED\"", "answer PRN-PK-02");
            var print = Assert.Single(s.Live.PrintLog);
            Assert.Equal(("TaskSheet", "PRN-PK-02", "10003"), (print.Kind, print.Printer, print.Subject));
        }

        [Fact]
        public void Job18_NotInBinIsListedAndAcknowledged()
        {
            using var s = Open();
            s.Expect("Shipping box, large | B-02-01", "select list 1");
            s.Expect("=== Pull Bulk ===", "select list 1");
            s.Run("tap NotInBinButton");
            // The exclusion makes the next bin the suggestion.
            s.WaitFor("Shipping box, large | B-02-02");
            // Not In Bin records task 10001, item 3001-BOX and bin B-02-01 as an exclusion.
            var exclusion = s.Live.Exclusions.Last();
            Assert.Equal(("10001", "3001-BOX", "B-02-01"), (exclusion.SalesOrder, exclusion.Part, exclusion.Bin));
            s.Expect("=== Warehouse ===", "menu Warehouse");
            s.Expect("B-02-01", "tap ItemsNotInBin");
            s.Expect("-- action sheet \"CHOOSE RESULT\"", "select list 1");
            // NOT IN BIN sets Ack to 1 and takes B-02-01 off the list.
            s.Run("answer NOT IN BIN");
            Assert.Equal(1, s.Live.Exclusions.Last().Ack);
            Assert.DoesNotContain("B-02-01", s.WaitFor("1. B-02-02"));
            s.Expect("-- action sheet \"CHOOSE RESULT\"", "select list 1");
            // IN BIN on the next row marks the first exclusion as deleted.
            s.Run("answer IN BIN");
            Assert.Equal(1, s.Live.Exclusions[0].Deleted);
        }

        [Fact]
        public void WrongBinAndIncorrectItem()
        {
            using var s = Open();
            s.Expect("=== Components To Pull ===", "select list 1");
            s.Expect("=== Pull Bulk ===", "select list 1");
            s.Expect("-- alert \"WRONG BIN\"", "enter binEntry a-01-01");
            s.Run("answer OK");
            // The item scan is matched regardless of case, and the alert names both the scanned
            // item and the expected one.
            s.Expect("-- alert \"INCORRECT ITEM\": You scanned 3002-FOAM. The expected item was 3001-BOX.", "enter binEntry b-02-01", "enter searchEntry 3002-foam");
            // Answering NO gives no quantity prompt, and the task stays incomplete.
            var screen = s.Run("answer NO");
            Assert.DoesNotContain("-- prompt", screen);
            Assert.False(s.Live.FindTask("10011").KitComplete);
        }
    }
}
