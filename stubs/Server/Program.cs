// stubs/Server: the stand-in for the warehouse REST API. A minimal API on the loopback address given
// by --urls, its state in memory, seeded from data.json (or --data FILE). Every answer is computed
// from that state; actions change it. See shared/server-contract.md for what the app expects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using WelteNor.Server;
using static WelteNor.Server.Store;

WarehouseServer.Create(args).Run();

namespace WelteNor.Server
{
    public class Credentials { public string Username { get; set; } public string Password { get; set; } }
    public class Search { public string SearchQuery { get; set; } }
    public class TaskList { public List<string> TaskIDs { get; set; } = new(); }
    public class Post { public Transfer Transfer { get; set; } public decimal QuantityToTransfer { get; set; } public string ToLocation { get; set; } public string ToBin { get; set; } public string Reason { get; set; } }

    /// <summary>The body of every stock move the app sends (kit, replace, pick, unpick) and of the prints.</summary>
    public class Movement
    {
        public string TaskID { get; set; }
        public string OrderNo { get; set; }
        public int LineNo { get; set; }
        public string Username { get; set; }
        public string FromBin { get; set; }
        public string ToBin { get; set; }
        public string ItemNo { get; set; }
        public decimal Quantity { get; set; }
        public string Printer { get; set; }
        public string Bin { get; set; }
        public string Task_ID { get; set; }
    }

    public static class WarehouseServer
    {
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var dataFile = builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json");
            var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(dataFile), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            builder.Services.AddSingleton(store);
            var app = builder.Build();

            // Every API call must carry the app's authorization header; the update file is a plain download.
            app.Use(async (context, next) =>
            {
                if (!context.Request.Path.StartsWithSegments("/update") && context.Request.Headers.Authorization != store.Authorization)
                {
                    context.Response.StatusCode = 401;
                    return;
                }
                await next();
            });
            app.MapGet("/update/{file}", (string file) => Results.File(Path.Combine(AppContext.BaseDirectory, "update", Path.GetFileName(file)), "application/vnd.android.package-archive"));
            Map(app, store);
            return app;
        }

        static Header HeaderOf(Store store, ScheduleTask parent)
        {
            var header = store.Headers.FirstOrDefault(h => Same(h.Task_ID, parent.TaskID));
            if (header == null)
                store.Headers.Add(header = new Header { Task_ID = parent.TaskID, Part_Number = parent.ItemNo, Rush = parent.TaskDescription, ScheduledDate = parent.ScheduledDate });
            return header;
        }

        /// <summary>The order line a pick names: by its number when given, else the first of the item that fits.</summary>
        static SalesLine FindLine(Store store, string orderNo, Movement m, Func<SalesLine, bool> fits) =>
            store.SalesLines.Where(l => Same(l.SalesOrderNo, orderNo) && Same(l.ItemNo, m.ItemNo))
                .FirstOrDefault(l => m.LineNo != 0 ? l.LineNo == m.LineNo : fits(l));

        static IResult Text(string error) => Results.Text(error ?? "");

        static IResult Locked(Store store, Func<IResult> action)
        {
            lock (store) return action();
        }

        static void Map(WebApplication app, Store store)
        {
            // ---- login and overview ----
            app.MapPost("/api/authenticate", (Credentials c) => Locked(store, () =>
            {
                if (string.IsNullOrEmpty(c.Username) || string.IsNullOrEmpty(c.Password)) return Results.BadRequest();
                var user = store.Users.FirstOrDefault(u => Same(u.Username, c.Username));
                var loggedIn = user != null && user.Password == c.Password;
                return Results.Json(new
                {
                    Data = new[] { new { LoggedIn = loggedIn, Username = (user?.Username ?? c.Username).ToUpperInvariant(), SecurityGroups = loggedIn ? user.SecurityGroups : new List<Group>() } }
                });
            }));
            app.MapGet("/turbonars/WelteNorVersionCode/GetVersionCode", () => Results.Text(store.VersionCode.ToString()));
            app.MapGet("/navision/OverViewPageData", () => Locked(store, () =>
            {
                string Lines(string bin) => store.Stock.Where(s => Same(s.BinCode, bin) && s.Quantity > 0).Count().ToString();
                string Orders(int status) => store.SalesOrders.Count(o => o.WareHouseStatus == status).ToString();
                return Results.Json(new
                {
                    BulkToPull = store.BulkToPull.Count().ToString(),
                    BulkRushToPull = store.BulkToPull.Count(t => t.TaskDescription.ToUpper().Contains("RUSH")).ToString(),
                    RecToPutAway = Lines("RECEIVING"),
                    FgToPutAway = Lines("FGASSMSTG"),
                    NIBReview = store.NeedsAck.Count().ToString(),
                    OrdersToPick = Orders(2),
                    OrdersToPack = Orders(3),
                    OrdersToShip = Orders(4),
                    OrdersOnHold = "0",
                    TasksToKit = store.ToKit(true).Count().ToString(),
                    RushesToKit = store.ToKit(true).Count(t => t.TaskDescription.ToUpper().Contains("RUSH")).ToString(),
                    TasksOnHold = "0"
                });
            }));

            // ---- items, bins, printers ----
            app.MapPost("/navision/SelvaRen/Items/ByCrossReference", (Search search) => Locked(store, () =>
                Results.Json(store.Items.Where(i => Same(i.No, search.SearchQuery)
                    || store.CrossReferences.Any(x => Same(x.Code, search.SearchQuery) && Same(x.ItemNo, i.No))).ToList())));
            app.MapGet("/navision/SelvaRen/Items/{no}/Inventory", (string no) => Locked(store, () => Results.Json(new
            {
                QtyLocations = store.Stock.Where(s => Same(s.ItemNo, no) && s.Quantity > 0).GroupBy(s => s.LocationCode).Select(l => new
                {
                    LocationCode = l.Key, UOM = l.First().UOM, Total = l.Sum(s => s.Quantity), ItemNo = no,
                    QtyBins = l.GroupBy(s => s.BinCode).Select(b => new { BinCode = b.Key, Total = b.Sum(s => s.Quantity), LocationCode = l.Key, ItemNo = no, UOM = b.First().UOM }).ToList()
                }).ToList()
            })));
            app.MapGet("/navision/SelvaRen/Items/{no}/WhereUsed", (string no) => Locked(store, () =>
                Results.Json(store.Items.Where(i => store.Bom.Any(b => Same(b.ParentItemNo_, i.No) && Same(b.No_, no))).ToList())));
            app.MapGet("/navision/SelvaRen/Items/{no}/BomComponents", (string no) => Locked(store, () =>
                Results.Json(store.Bom.Where(b => Same(b.ParentItemNo_, no)).OrderBy(b => b.LineNo_).ToList())));
            app.MapGet("/navision/SelvaRen/Bins", (string locationCode, string code) => Locked(store, () =>
                Results.Json(store.Bins.Where(b => Same(b.LocationCode, locationCode) && Same(b.Code, code))
                    .Select(b => new { b.Code, b.LocationCode, b.Description, b.Blocked }).ToList())));
            app.MapGet("/navision/SelvaRen/Locations/{location}/Bins/{bin}/Contents", (string location, string bin) => Locked(store, () =>
                Results.Json(store.Stock.Where(s => Same(s.LocationCode, location) && Same(s.BinCode, bin) && s.Quantity > 0)
                    .GroupBy(s => (s.ItemNo, s.UOM)).Select(g => new
                    {
                        g.Key.ItemNo, Quantity = g.Sum(s => s.Quantity), g.Key.UOM,
                        ItemDescription = store.Items.FirstOrDefault(i => Same(i.No, g.Key.ItemNo))?.Description ?? "",
                        BinCode = g.First().BinCode, Location = g.First().LocationCode
                    }).ToList())));
            app.MapGet("/turbonars/PalletTagsPrinters", () => Locked(store, () => Results.Json(store.Printers.Where(p => !p.InActive).ToList())));
            app.MapPost("/navision/SelvaRen/Items/{no}/PrintPalletTag", (string no, Movement m) => Locked(store, () =>
            {
                if (!store.Items.Any(i => Same(i.No, no))) return Text($"Item {no} does not exist");
                if (!store.Printers.Any(p => !p.InActive && Same(p.Printer, m.Printer))) return Text($"Printer {m.Printer} does not exist");
                store.Print(new PrintJob { Kind = "PalletTag", Printer = m.Printer, Subject = no, Username = m.Username });
                return Text(null);
            }));

            // ---- transfers ----
            app.MapGet("/turbonars/transfer/byuser/{username}/active", (string username) => Locked(store, () =>
            {
                var list = store.Transfers.Where(t => !t.Deleted && t.RemainingQuantity > 0 && Same(t.Username, username)).OrderByDescending(t => t.RecordID).ToList();
                foreach (var t in list)
                    t.HighestBinWithInventory = store.Stock.Where(s => Same(s.ItemNo, t.ItemNo) && !Same(s.BinCode, t.FromBin) && s.Quantity > 0)
                        .OrderByDescending(s => s.Quantity).FirstOrDefault()?.BinCode ?? "";
                return Results.Json(list);
            }));
            app.MapPost("/turbonars/transfer", (Transfer t) => Locked(store, () =>
            {
                t.RecordID = store.Transfers.Select(x => x.RecordID).DefaultIfEmpty().Max() + 1;
                t.DateTimeAdded = DateTime.Now;
                t.PostedQuantity = 0;
                t.RemainingQuantity = t.Quantity;
                t.Deleted = false;
                store.Transfers.Add(t);
                return Results.Json(t, statusCode: 201);
            }));
            app.MapDelete("/turbonars/transfer/{id:int}", (int id) => Locked(store, () =>
            {
                var t = store.Transfers.FirstOrDefault(x => x.RecordID == id && !x.Deleted);
                if (t == null) return Results.NotFound();
                t.Deleted = true;
                return Results.Ok();
            }));
            app.MapPost("/turbonars/transfer/{id:int}", (int id, Post post) => Locked(store, () =>
            {
                var t = store.Transfers.FirstOrDefault(x => x.RecordID == id && !x.Deleted);
                if (t == null) return Text($"Transfer {id} does not exist");
                if (post.QuantityToTransfer > t.RemainingQuantity) return Text($"Only {t.RemainingQuantity} remain to transfer");
                if (Same(post.ToBin, t.FromBin)) return Text("The bin to transfer to is the bin the stock is in");
                var error = store.Move(t.ItemNo, t.FromBin, post.ToBin, post.QuantityToTransfer);
                if (error != null) return Text(error);
                t.PostedQuantity += post.QuantityToTransfer;
                t.RemainingQuantity -= post.QuantityToTransfer;
                return Text(null);
            }));

            // ---- production schedule: pull bulk, kitting, multi-kit ----
            const string schedule = "/navision/SelvaRen/RalrenorDailyProductionSchedule";
            app.MapGet(schedule + "/PullBulk", () => Locked(store, () => Results.Json(store.BulkToPull.Select(store.Fill).ToList())));
            app.MapGet(schedule + "/Task/{taskID}", (string taskID) => Locked(store, () =>
            {
                var task = store.FindTask(taskID);
                return Results.Json(task == null ? new List<ScheduleTask>() : new List<ScheduleTask> { store.Fill(store.ParentOf(task)) });
            }));
            app.MapPost(schedule + "/Tasks", (TaskList list) => Locked(store, () =>
                Results.Json(list.TaskIDs.Select(store.FindTask).Where(t => t != null).Select(t => store.Fill(store.ParentOf(t))).Distinct().ToList())));
            app.MapGet(schedule + "/Kitting", (bool showBulkTasks) => Locked(store, () => Results.Json(new
            {
                Tasks = store.ToKit(showBulkTasks).Select(store.Fill).ToList(),
                ReplacementsNeeded = store.DamagedLog.Any(d => !d.Replaced)
            })));
            app.MapGet(schedule + "/Kitting/{taskID}", (string taskID) => Locked(store, () =>
                Results.Json(store.ToKit(false).Where(t => Same(t.TaskID, taskID)).Select(store.Fill).ToList())));
            app.MapPost(schedule + "/Task/{taskID}/Kit", (string taskID, Movement m) => Locked(store, () =>
            {
                var child = store.FindTask(taskID);
                if (child == null || child.Type != 2) return Text($"Task {taskID} does not exist");
                var error = store.Move(child.ItemNo, m.FromBin, "RAWPRDFLR", m.Quantity);
                if (error != null) return Text(error);
                child.QtyKitted += m.Quantity;
                child.KitComplete = child.QtyKitted >= child.QtyScheduled;
                return Text(null);
            }));
            app.MapPost(schedule + "/Task/{taskID}/CreateHeader", (string taskID) => Locked(store, () =>
            {
                var parent = store.FindTask(taskID);
                if (parent == null || parent.Type != 1) return Text($"Task {taskID} does not exist");
                HeaderOf(store, parent);
                return Text(null);
            }));
            app.MapPost(schedule + "/Task/{taskID}/PrintTaskSheet", (string taskID, Movement m) => Locked(store, () =>
            {
                var parent = store.FindTask(taskID);
                if (parent == null) return Text($"Task {taskID} does not exist");
                var printer = string.IsNullOrEmpty(m.Printer) ? store.Printers.FirstOrDefault(p => p.Default_Pull_Bulk_Printer)?.Printer : m.Printer;
                if (!store.Printers.Any(p => !p.InActive && Same(p.Printer, printer))) return Text($"Printer {printer} does not exist");
                store.Print(new PrintJob { Kind = "TaskSheet", Printer = printer, Subject = parent.TaskID, Username = m.Username });
                return Text(null);
            }));
            app.MapPost(schedule + "/Task/{taskID}/KitComplete", (string taskID, Movement m) => Locked(store, () =>
            {
                var parent = store.FindTask(taskID);
                if (parent == null || parent.Type != 1) return Text($"Task {taskID} does not exist");
                parent.KitComplete = true;
                parent.QtyKitted = parent.QtyScheduled;
                HeaderOf(store, parent).Bin = store.FindBin(m.Bin)?.Code ?? m.Bin?.Trim().ToUpperInvariant() ?? "";
                return Text(null);
            }));
            app.MapGet(schedule + "/TasksWeCanReprint", () => Locked(store, () =>
                Results.Json(store.OpenParents.Where(t => store.Headers.Any(h => Same(h.Task_ID, t.TaskID))).Select(store.Fill).ToList())));

            // ---- packaging: replacements, move kit ----
            app.MapGet("/turbonars/PackagingDamagedLog/GetNotReplaced", () => Locked(store, () =>
            {
                var list = store.DamagedLog.Where(d => !d.Replaced).ToList();
                foreach (var d in list) d.BinRanking = store.Fill(d, d.ItemNo, d.TaskID);
                return Results.Json(list);
            }));
            app.MapPost("/turbonars/PackagingDamagedLog/{recordID:int}/Replace", (int recordID, Movement m) => Locked(store, () =>
            {
                var d = store.DamagedLog.FirstOrDefault(x => x.RecordID == recordID);
                if (d == null) return Text($"Damaged log {recordID} does not exist");
                var error = store.Move(d.ItemNo, m.FromBin, "RAWPRDFLR", m.Quantity);
                if (error != null) return Text(error);
                d.Quantity_Replaced += (int)m.Quantity;
                if (d.Quantity_Replaced >= d.Quantity)
                {
                    d.Replaced = true;
                    d.Replaced_By = m.Username;
                    d.Replaced_Date = Today;
                    d.Replaced_Time = Now;
                }
                return Text(null);
            }));
            app.MapGet("/turbonars/PackagingTaskHeader/GetTasksWeCanMove", () => Locked(store, () =>
                Results.Json(store.Headers.Where(h => store.FindTask(h.Task_ID)?.KitComplete == true).ToList())));
            app.MapPost("/turbonars/PackagingTaskHeader/{taskID}/Move", (string taskID, Movement m) => Locked(store, () =>
            {
                var header = store.Headers.FirstOrDefault(h => Same(h.Task_ID, taskID));
                if (header == null) return Text($"Task {taskID} has no packaging header");
                var bin = store.FindBin(m.ToBin);
                if (bin == null) return Text($"Bin {m.ToBin} does not exist");
                if (bin.Blocked) return Text($"Bin {bin.Code} is blocked");
                header.Bin = bin.Code;
                return Text(null);
            }));

            // ---- not-in-bin exclusions ----
            app.MapPost("/turbonars/ShippingPickingExclusions", (Exclusion e) => Locked(store, () =>
            {
                e.RecordID = store.Exclusions.Select(x => x.RecordID).DefaultIfEmpty().Max() + 1;
                if (string.IsNullOrEmpty(e.Date)) e.Date = Today;
                if (string.IsNullOrEmpty(e.Time)) e.Time = Now;
                store.Exclusions.Add(e);
                return Results.Json(e, statusCode: 201);
            }));
            app.MapGet("/turbonars/ShippingPickingExclusions/NeedsAck", () => Locked(store, () =>
                Results.Json(store.NeedsAck.OrderBy(e => e.Bin).ToList())));
            app.MapPut("/turbonars/ShippingPickingExclusions/{id:int}", (int id, Exclusion e) => Locked(store, () =>
            {
                var index = store.Exclusions.FindIndex(x => x.RecordID == id);
                if (index < 0) return Results.NotFound();
                e.RecordID = id;
                store.Exclusions[index] = e;
                return Results.Ok();
            }));

            // ---- shipping: pick a sales order ----
            app.MapGet("/navision/SelvaRen/SalesHeader/OrdersToPick", () => Locked(store, () =>
                Results.Json(store.SalesOrders.Where(o => o.WareHouseStatus == 2).ToList())));
            app.MapGet("/navision/OrderProcessMonitor/Order/{orderNo}/ItemsToPick", (string orderNo) => Locked(store, () =>
            {
                var order = store.SalesOrders.FirstOrDefault(o => Same(o.No_, orderNo));
                var lines = store.SalesLines.Where(l => Same(l.SalesOrderNo, orderNo)).OrderBy(l => l.LineNo).ToList();
                foreach (var l in lines)
                {
                    l.BinRanking = store.Fill(l, l.ItemNo, l.SalesOrderNo);
                    l.WareHouseStatus = order?.WareHouseStatus ?? 0;
                    l.ShipmentDate = order?.ShipmentDate ?? default;
                }
                return Results.Json(lines);
            }));
            app.MapPost("/navision/OrderProcessMonitor/Order/{orderNo}/PickItem", (string orderNo, Movement m) => Locked(store, () =>
            {
                var line = FindLine(store, orderNo, m, l => l.OutstandingQuantityToPick > 0);
                if (line == null) return Text($"Order {orderNo} has no line to pick for {m.ItemNo}");
                var error = store.Move(line.ItemNo, m.FromBin, "SHIPPING", m.Quantity);
                if (error != null) return Text(error);
                line.QuantityPicked += m.Quantity;
                return Text(null);
            }));
            app.MapPost("/navision/OrderProcessMonitor/Order/{orderNo}/UnPickItem", (string orderNo, Movement m) => Locked(store, () =>
            {
                var line = FindLine(store, orderNo, m, l => l.QuantityPicked > 0);
                if (line == null) return Text($"Order {orderNo} has no picked line for {m.ItemNo}");
                if (m.Quantity > line.QuantityPicked) return Text($"Only {line.QuantityPicked} were picked");
                var error = store.Move(line.ItemNo, "SHIPPING", m.ToBin, m.Quantity);
                if (error != null) return Text(error);
                line.QuantityPicked -= m.Quantity;
                return Text(null);
            }));
            app.MapPost("/navision/OrderProcessMonitor/Order/{orderNo}/DonePicking", (string orderNo) => Locked(store, () =>
            {
                var order = store.SalesOrders.FirstOrDefault(o => Same(o.No_, orderNo));
                if (order == null) return Text($"Order {orderNo} does not exist");
                order.WareHouseStatus = Math.Max(order.WareHouseStatus, 3);
                return Text(null);
            }));

            // ---- cabling: pick a production order ----
            const string production = "/navision/SelvaRen/ProductionOrder/{prodOrderNo}";
            app.MapGet(production + "/Lines", (string prodOrderNo) => Locked(store, () =>
                Results.Json(store.ProdOrderLines.Where(l => Same(l.ProdOrderNo, prodOrderNo)).OrderBy(l => l.LineNo).ToList())));
            app.MapGet(production + "/ComponentsToPick", (string prodOrderNo) => Locked(store, () =>
            {
                var components = store.ProdOrderComponents.Where(c => Same(c.ProdOrderNo, prodOrderNo)).OrderBy(c => c.LineNo).ToList();
                foreach (var c in components)
                    c.BinCode = store.Candidates(c.ItemNo, c.ProdOrderNo).Select(x => x.bin.Code).FirstOrDefault() ?? "";
                return Results.Json(components);
            }));
            app.MapPost(production + "/PickComponent", (string prodOrderNo, Movement m) => Locked(store, () =>
            {
                var component = store.ProdOrderComponents.FirstOrDefault(c => Same(c.ProdOrderNo, prodOrderNo) && c.LineNo == m.LineNo && Same(c.ItemNo, m.ItemNo));
                if (component == null) return Text($"Production order {prodOrderNo} has no component {m.ItemNo} on line {m.LineNo}");
                if (m.Quantity > component.Remaining) return Text($"Only {component.Remaining} of {m.ItemNo} remain to pick");
                var error = store.Move(component.ItemNo, m.FromBin, "RAWPRDFLR", m.Quantity);
                if (error != null) return Text(error);
                component.Picked += m.Quantity;
                return Text(null);
            }));
        }
    }
}
