/*
 * Defines the record shapes read from the API for bins, items, bill-of-materials lines, sales
 * headers and daily production tasks, plus the logic over them. Item fetches its where-used
 * parents and its BOM components by sending a request on a thread-pool thread and parsing the JSON
 * body into lists. Production tasks hold their child tasks and derive availability statuses from
 * them: each task's Status compares stock with its remaining kit quantity, and the parent's
 * BulkStatus and AllChildStatus combine the statuses of its children. Derived members are computed
 * on every read and never stored.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using WelteNor.Models.Data.API.Navision.SelvaRen.Items.BomComponents;
using WelteNor.Models.Data.API.Navision.SelvaRen.Items.WhereUsed;
using Xamarin.Forms;

namespace WelteNor.Models.Data.API.Navision.Tables.SelvaRen
{
    /// <summary>
    /// A storage bin record with its code, location, description and blocked flag.
    /// </summary>
    public class Bin
    {
        public string Code { get; set; }
        public string LocationCode { get; set; }
        public string Description { get; set; }
        public bool Blocked { get; set; }
    }

    /// <summary>
    /// One line of a parent item's bill of materials.
    /// </summary>
    public class BOM_Component
    {
        public string ParentItemNo_ { get; set; }
        public int LineNo_ { get; set; }
        public string No_ { get; set; }
        public string Description { get; set; }
        public decimal QuantityPer { get; set; }
        public string GenProductGroupCode { get; set; }
        /// <summary>
        /// Formats the quantity with up to eighteen fractional digits and no trailing zeros, so
        /// 2.500 shows as "2.5" and 3.0 as "3".
        /// </summary>
        public string QuantityPerString => QuantityPer.ToString("0.##################");
    }

    /// <summary>
    /// An item master record whose methods look up related items through the API, using No as the
    /// key.
    /// </summary>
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
        public string CartridgeColor { get; set; }
        public string ItemClassification { get; set; }
        public string TIGCode { get; set; }
        public string AlphaTIGCode { get; set; }
        public bool InActive { get; set; }
        public bool Blocked { get; set; }
        public string ItemCategoryCode { get; set; }
        /// <summary>
        /// Builds a picture URI from OemPartNumber on each read. A null part number leaves an empty
        /// file name before the extension.
        /// </summary>
        public ImageSource ImageSource => ImageSource.FromUri(new Uri("https://media.warehouse.example/stock/" + OemPartNumber + ".jpg"));
        /// <summary>
        /// Returns the items that use this one. The result is null when the request gives no
        /// response, a non-OK status or a body that fails to parse, so callers must check for null.
        /// An empty JSON array gives an empty list.
        /// </summary>
        public async Task<List<Item>> WhereUsed()
        {
            var request = new WelteNor.Models.Data.API.Navision.SelvaRen.Items.WhereUsed.Request(this.No);
            // Send runs on a thread-pool thread and is awaited, so the calling thread is not held
            // while it runs.
            var response = await Task.Run(() =>
            {
                return request.Send();
            });

            if (response == null) return null;

            if (response.StatusCode != HttpStatusCode.OK) return null;

            try
            {
                return JsonConvert.DeserializeObject<List<Item>>(response.Content);
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Follows the same flow as WhereUsed but parses the body into this item's BOM component
        /// lines. Null means no response, a non-OK status or unreadable JSON.
        /// </summary>
        public async Task<List<BOM_Component>> BomComponents()
        {
            var request = new WelteNor.Models.Data.API.Navision.SelvaRen.Items.BomComponents.Request(this.No);
            var response = await Task.Run(() =>
            {
                return request.Send();
            });

            if (response == null) return null;

            if (response.StatusCode != HttpStatusCode.OK) return null;

            try
            {
                return JsonConvert.DeserializeObject<List<BOM_Component>>(response.Content);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// A sales order header with its customer, handling charge and shipment date.
    /// </summary>
    public class Sales_Header
    {
        public string No_ { get; set; }
        public SalesHeaderHandlingCharge HandlingCharge { get; set; }
        public string SellToCustomerNo { get; set; }
        public string SellToCustomerName { get; set; }
        public System.DateTime ShipmentDate { get; set; }
    }

    /// <summary>
    /// One task in the daily production schedule. A parent task lists its component tasks in
    /// ChildTasks, and the status properties below compare available stock with what is still to be
    /// kitted.
    /// </summary>
    public class RALRENOR_Daily_Production_Schedule
    {
        public string TaskID { get; set; }

        public string ReferencedTaskID { get; set; }

        public System.DateTime ScheduledDate { get; set; }

        public string ItemNo { get; set; }

        public System.DateTime CreationDate { get; set; }

        public TaskType Type { get; set; }

        public string Description { get; set; }

        public decimal QtyScheduled { get; set; }

        public decimal QtyProduced { get; set; }

        public bool ClosedEntry { get; set; }

        public string TaskDescription { get; set; }

        public decimal Outstanding { get; set; }

        public string Description2 { get; set; }

        public string InvPostingGroup { get; set; }

        public decimal QuantityPer { get; set; }

        public string LocationCode { get; set; }

        public decimal QtyKitted { get; set; }

        public bool KitComplete { get; set; }

        public int KitSkipped { get; set; }

        public decimal AvailableToKit { get; set; }

        public string FirstBinWithAvailableInventory { get; set; }

        public string BinRanking { get; set; }

        public decimal AvailableInFirstBin { get; set; }

        /// <summary>
        /// Can be null, in which case BulkStatus and AllChildStatus catch the resulting failure and
        /// return None.
        /// </summary>
        public List<RALRENOR_Daily_Production_Schedule> ChildTasks { get; set; }

        public BulkStatus BulkStatus
        {
            get
            {
                try
                {
                    // Only children in these two inventory posting groups count toward bulk
                    // availability.
                    List<RALRENOR_Daily_Production_Schedule> InventoryNeededChilds = this.ChildTasks.Where(c => c.InvPostingGroup == "LCFGRM" || c.InvPostingGroup == "LCFGRMILG").ToList();

                    // Compares counts rather than checking each child: if every child not yet
                    // kitted reports All, the counts match. When no child is left to kit, both
                    // counts are zero and the result is All.
                    bool AreAllChildren_notKitComplete_StatusAll = InventoryNeededChilds.Where(b => b.Status == BulkStatus.All && b.KitComplete == false).Count() == InventoryNeededChilds.Where(b => b.KitComplete == false).Count();

                    if (AreAllChildren_notKitComplete_StatusAll)
                        return BulkStatus.All;

                    bool AreAllChildren_notKitComplete_StatusNone = InventoryNeededChilds.Where(b => b.Status == BulkStatus.None && b.KitComplete == false).Count() == InventoryNeededChilds.Where(b => b.KitComplete == false).Count();

                    // Reached only when some unkitted child is not All. For example, children with
                    // statuses All, None, None give Some, while None, None give None.
                    if (AreAllChildren_notKitComplete_StatusNone)
                        return BulkStatus.None;

                    return BulkStatus.Some;
                }
                catch (Exception)
                {
                    return BulkStatus.None;
                }
            }
        }

        public BulkStatus Status
        {
            get
            {
                try
                {
                    // The remaining need is QtyScheduled minus QtyKitted. With 10 scheduled and 3
                    // kitted, 4 available gives Some, 7 or more gives All, 0 gives None, and a
                    // negative amount gives All.
                    if (AvailableToKit == 0)
                        return BulkStatus.None;
                    else if (AvailableToKit > 0 && AvailableToKit < (QtyScheduled - QtyKitted))
                        return BulkStatus.Some;
                    else
                        return BulkStatus.All;
                }
                catch (Exception)
                {
                    return BulkStatus.None;
                }
            }
        }

        public BulkStatus AllChildStatus
        {
            get
            {
                try
                {
                    // Uses the same counting rule as BulkStatus, but over every child regardless
                    // of posting group.
                    if (ChildTasks.Where(b => b.Status == BulkStatus.All && b.KitComplete == false).Count() == ChildTasks.Where(b => b.KitComplete == false).Count())
                        return BulkStatus.All;
                    if (ChildTasks.Where(b => b.Status == BulkStatus.None && b.KitComplete == false).Count() == ChildTasks.Where(b => b.KitComplete == false).Count())
                        return BulkStatus.None;
                    return BulkStatus.Some;
                }
                catch (Exception)
                {
                    return BulkStatus.None;
                }
            }
        }

        public string ParentTaskDescription { get; set; }

        /// <summary>
        /// This is the same remaining quantity that Status compares against AvailableToKit.
        /// </summary>
        public decimal QtyToKit => this.QtyScheduled - this.QtyKitted;
    }
}
