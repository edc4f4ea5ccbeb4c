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
        }
    }
}
