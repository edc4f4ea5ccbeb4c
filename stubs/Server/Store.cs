// Part of stubs/Server, the stand-in for the warehouse REST API: the in-memory records, seeded from
// data.json, and the rules that read and change them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelteNor.Server
{
    public class User { public string Username { get; set; } public string Password { get; set; } public List<Group> SecurityGroups { get; set; } = new(); }
    public class Group { public string Name { get; set; } }
    public class CrossReference { public string Code { get; set; } public string ItemNo { get; set; } }

    public class Item
    {
        public string No { get; set; }
        public string No2 { get; set; }
        public string Description { get; set; }
        public string Description2 { get; set; }
        public string BaseUnitOfMeasure { get; set; }
        public string OemPartNumber { get; set; }
        public string InventoryPostingGroup { get; set; }
        public string Manufacturer { get; set; }
        public string DALSATROCode { get; set; }
        public string OldTIGCode { get; set; }
        public string CartridgeColor { get; set; } = "";
        public string ItemClassification { get; set; }
        public string TIGCode { get; set; }
        public string AlphaTIGCode { get; set; }
        public bool InActive { get; set; }
        public bool Blocked { get; set; }
        public string ItemCategoryCode { get; set; }
    }

    public class BomLine
    {
        public string ParentItemNo_ { get; set; }
        public int LineNo_ { get; set; }
        public string No_ { get; set; }
        public string Description { get; set; }
        public decimal QuantityPer { get; set; }
        public string GenProductGroupCode { get; set; }
    }

    public class Bin
    {
        public string Code { get; set; }
        public string LocationCode { get; set; }
        public string Description { get; set; }
        public bool Blocked { get; set; }
        public int Rank { get; set; }
    }

    public class Stock
    {
        public string LocationCode { get; set; }
        public string BinCode { get; set; }
        public string ItemNo { get; set; }
        public string UOM { get; set; }
        public decimal Quantity { get; set; }
    }

    public class Transfer
    {
        public int RecordID { get; set; }
        public string Username { get; set; }
        public string FromLocation { get; set; }
        public string FromBin { get; set; }
        public string ItemNo { get; set; }
        public string Description { get; set; }
        public decimal Quantity { get; set; }
        public string UnitOfMeasure { get; set; }
        public DateTime DateTimeAdded { get; set; }
        public decimal PostedQuantity { get; set; }
        public decimal RemainingQuantity { get; set; }
        public string HighestBinWithInventory { get; set; } = "";
        public bool Deleted { get; set; }
    }

    /// <summary>The availability fields are computed on every read (Store.Fill).</summary>
    public class Available
    {
        public decimal AvailableToKit { get; set; }
        public string FirstBinWithAvailableInventory { get; set; } = "";
        public decimal AvailableInFirstBin { get; set; }
    }

    public class ScheduleTask : Available
    {
        public string TaskID { get; set; }
        public string ReferencedTaskID { get; set; } = "";
        public DateTime ScheduledDate { get; set; }
        public string ItemNo { get; set; }
        public DateTime CreationDate { get; set; }
        public int Type { get; set; }
        public string Description { get; set; }
        public string Description2 { get; set; } = "";
        public decimal QtyScheduled { get; set; }
        public decimal QtyProduced { get; set; }
        public bool ClosedEntry { get; set; }
        public string TaskDescription { get; set; } = "STOCK";
        public decimal Outstanding { get; set; }
        public string InvPostingGroup { get; set; } = "";
        public decimal QuantityPer { get; set; }
        public string LocationCode { get; set; } = "YORK";
        public decimal QtyKitted { get; set; }
        public bool KitComplete { get; set; }
        public int KitSkipped { get; set; }
        public string BinRanking { get; set; } = "";
        public List<ScheduleTask> ChildTasks { get; set; } = new();

        public bool IsBulk => InvPostingGroup == "LCFGRM" || InvPostingGroup == "LCFGRMILG";
    }

    public class Header
    {
        public string Task_ID { get; set; }
        public string Bin { get; set; } = "";
        public string Rush { get; set; }
        public string Part_Number { get; set; }
        public DateTime ScheduledDate { get; set; }
    }

    public class DamagedLog : Available
    {
        public int RecordID { get; set; }
        public string ItemNo { get; set; }
        public int Quantity { get; set; }
        public string Requested_By { get; set; }
        public string Requested_Date { get; set; }
        public string Requested_Time { get; set; }
        public int Quantity_Replaced { get; set; }
        public bool Replaced { get; set; }
        public string Replaced_By { get; set; } = "";
        public string Replaced_Date { get; set; } = "";
        public string Replaced_Time { get; set; } = "";
        public string Reason { get; set; }
        public string TaskID { get; set; }
        public string Cell { get; set; }
        public int BinRanking { get; set; }
    }

    public class PalletTagsPrinter
    {
        public int RecordID { get; set; }
        public string Printer { get; set; }
        public string Description { get; set; }
        public bool InActive { get; set; }
        public bool Default_Pull_Bulk_Printer { get; set; }
        public bool Default_Pallet_Tag_Printer { get; set; }
    }

    public class PrintJob { public string Kind { get; set; } public string Printer { get; set; } public string Subject { get; set; } public string Username { get; set; } }

    public class Exclusion
    {
        public int RecordID { get; set; }
        public string SalesOrder { get; set; }
        public string Part { get; set; }
        public string LocationCode { get; set; }
        public string Bin { get; set; }
        public string Username { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public int? Deleted { get; set; }
        public string Deleted_Username { get; set; }
        public string Deleted_Date { get; set; }
        public string Deleted_Time { get; set; }
        public int? Ack { get; set; }
        public string Ack_Username { get; set; }
        public string Ack_Date { get; set; }
        public string Ack_Time { get; set; }
    }

    public class SalesOrder
    {
        public string No_ { get; set; }
        public string SellToCustomerNo { get; set; }
        public string SellToCustomerName { get; set; }
        public DateTime ShipmentDate { get; set; }
        public int HandlingCharge { get; set; }
        public int WareHouseStatus { get; set; }
    }

    public class SalesLine : Available
    {
        public string SalesOrderNo { get; set; }
        public int LineNo { get; set; }
        public string ItemNo { get; set; }
        public string Description { get; set; }
        public string UnitOfMeasure { get; set; } = "EACH";
        public decimal QuantityToBePicked { get; set; }
        public decimal QuantityPicked { get; set; }
        public string ShipmentMethodCode { get; set; }
        public string ShippingAgentCode { get; set; }
        public int WareHouseStatus { get; set; }
        public DateTime ShipmentDate { get; set; }
        public int BinRanking { get; set; }
        public decimal OutstandingQuantityToPick => QuantityToBePicked - QuantityPicked;
        public bool PickComplete => OutstandingQuantityToPick == 0;
        public bool Overpicked => OutstandingQuantityToPick < 0;
    }

    public class ProdOrderLine
    {
        public string ProdOrderNo { get; set; }
        public int LineNo { get; set; }
        public string ItemNo { get; set; }
        public string Description { get; set; }
        public decimal Quantity { get; set; }
    }

    public class ProdOrderComponent
    {
        public string ProdOrderNo { get; set; }
        public int LineNo { get; set; }
        public string ItemNo { get; set; }
        public string Description { get; set; }
        public string BinCode { get; set; } = "";
        public decimal Quantity { get; set; }
        public decimal Picked { get; set; }
        public decimal Remaining => Quantity - Picked;
    }

    public class Store
    {
        public const string Location = "YORK";
        static readonly string[] NotForPicking = { "RAWPRDFLR", "SHIPPING", "TEMP", "RECEIVING", "FGASSMSTG" };

        public string Authorization { get; set; }
        public int VersionCode { get; set; }
        public List<User> Users { get; set; } = new();
        public List<Item> Items { get; set; } = new();
        public List<CrossReference> CrossReferences { get; set; } = new();
        public List<BomLine> Bom { get; set; } = new();
        public List<Bin> Bins { get; set; } = new();
        public List<Stock> Stock { get; set; } = new();
        public List<Transfer> Transfers { get; set; } = new();
        public List<ScheduleTask> Tasks { get; set; } = new();
        public List<Header> Headers { get; set; } = new();
        public List<DamagedLog> DamagedLog { get; set; } = new();
        public List<PalletTagsPrinter> Printers { get; set; } = new();
        public List<PrintJob> PrintLog { get; set; } = new();
        public List<Exclusion> Exclusions { get; set; } = new();
        public List<SalesOrder> SalesOrders { get; set; } = new();
        public List<SalesLine> SalesLines { get; set; } = new();
        public List<ProdOrderLine> ProdOrderLines { get; set; } = new();
        public List<ProdOrderComponent> ProdOrderComponents { get; set; } = new();

        public static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        public Bin FindBin(string code) => Bins.FirstOrDefault(b => Same(b.LocationCode, Location) && Same(b.Code, code));

        /// <summary>Logs a print job and writes it on standard output, one line each (the start command shows it).</summary>
        public void Print(PrintJob job)
        {
            PrintLog.Add(job);
            Console.WriteLine($"(printer {job.Printer} printed the {(job.Kind == "PalletTag" ? "pallet tag of item" : "task sheet of task")} {job.Subject})");
        }

        public decimal QuantityIn(string bin, string itemNo) =>
            Stock.Where(s => Same(s.BinCode, bin) && Same(s.ItemNo, itemNo)).Sum(s => s.Quantity);

        /// <summary>Moves stock of an item between two YORK bins; returns the reason when it can't.</summary>
        public string Move(string itemNo, string fromBin, string toBin, decimal quantity)
        {
            if (quantity <= 0) return "Quantity must be above 0";
            var target = FindBin(toBin);
            if (target == null) return $"Bin {toBin} does not exist";
            if (target.Blocked) return $"Bin {target.Code} is blocked";
            if (QuantityIn(fromBin, itemNo) < quantity) return $"Not enough {itemNo} in bin {fromBin}";
            var left = quantity;
            foreach (var line in Stock.Where(s => Same(s.BinCode, fromBin) && Same(s.ItemNo, itemNo) && s.Quantity > 0).ToList())
            {
                var taken = Math.Min(line.Quantity, left);
                line.Quantity -= taken;
                left -= taken;
                if (left == 0) break;
            }
            var to = Stock.FirstOrDefault(s => Same(s.BinCode, target.Code) && Same(s.ItemNo, itemNo));
            if (to == null) Stock.Add(to = new Stock { LocationCode = Location, BinCode = target.Code, ItemNo = itemNo, UOM = "EACH" });
            to.Quantity += quantity;
            return null;
        }

        /// <summary>
        /// Bins an item can be picked from for a key (an order, a parent task or a damaged log's
        /// task), best ranked first: unblocked storage bins with stock and no open exclusion.
        /// </summary>
        public List<(Bin bin, decimal quantity)> Candidates(string itemNo, string key) =>
            Bins.Where(b => Same(b.LocationCode, Location) && !b.Blocked && !NotForPicking.Contains(b.Code.ToUpperInvariant()))
                .Where(b => !Exclusions.Any(e => e.Deleted != 1 && Same(e.Part, itemNo) && Same(e.SalesOrder, key) && Same(e.Bin, b.Code)))
                .Select(b => (bin: b, quantity: QuantityIn(b.Code, itemNo)))
                .Where(c => c.quantity > 0)
                .OrderBy(c => c.bin.Rank).ToList();

        public int Fill(Available record, string itemNo, string key)
        {
            var candidates = Candidates(itemNo, key);
            record.AvailableToKit = candidates.Sum(c => c.quantity);
            record.FirstBinWithAvailableInventory = candidates.Count > 0 ? candidates[0].bin.Code : "";
            record.AvailableInFirstBin = candidates.Count > 0 ? candidates[0].quantity : 0;
            return candidates.Count > 0 ? candidates[0].bin.Rank : 0;
        }

        /// <summary>A parent with its children, availability filled in.</summary>
        public ScheduleTask Fill(ScheduleTask parent)
        {
            foreach (var child in parent.ChildTasks)
            {
                child.ReferencedTaskID = parent.TaskID;
                child.TaskDescription = parent.TaskDescription;
                child.BinRanking = Fill(child, child.ItemNo, parent.TaskID).ToString("D6");
            }
            parent.AvailableToKit = parent.ChildTasks.Count == 0 ? 0 : parent.ChildTasks.Min(c => c.AvailableToKit);
            return parent;
        }

        public ScheduleTask FindTask(string taskID) =>
            Tasks.SelectMany(t => t.ChildTasks.Prepend(t)).FirstOrDefault(t => Same(t.TaskID, taskID));

        public ScheduleTask ParentOf(ScheduleTask task) => task.Type == 1 ? task : Tasks.FirstOrDefault(t => t.ChildTasks.Contains(task));

        public IEnumerable<ScheduleTask> OpenParents => Tasks.Where(t => !t.ClosedEntry);

        public IEnumerable<ScheduleTask> BulkToPull => OpenParents.Where(t => t.ChildTasks.Any(c => c.IsBulk && !c.KitComplete));

        public IEnumerable<ScheduleTask> ToKit(bool withBulk) =>
            OpenParents.Where(t => !t.KitComplete && (withBulk || !t.ChildTasks.Any(c => c.IsBulk && !c.KitComplete)));

        public IEnumerable<Exclusion> NeedsAck => Exclusions.Where(e => e.Deleted != 1 && e.Ack != 1);

        public static string Today => DateTime.Now.ToString("yyyyMMdd");

        public static string Now => DateTime.Now.ToString("HH:mm:ss");
    }
}
