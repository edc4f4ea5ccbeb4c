using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using WelteNor.Host;
using WelteNor.Server;
using Xunit;

namespace WelteNor.Tests
{
    /// <summary>
    /// The Live and Test server stand-ins on free loopback ports, fresh from data.json, and the app
    /// started through the host driver against them.
    /// </summary>
    public sealed class Session : IDisposable
    {
        readonly WebApplication live, test;
        public Driver Driver { get; }
        public Store Live { get; }
        public Store Test { get; }

        public Session(bool login = true, Action<JsonNode> testData = null, string liveUrl = null)
        {
            (live, Live) = StartServer(null);
            (test, Test) = StartServer(testData);
            Environment.SetEnvironmentVariable("WELTENOR_LIVE_URL", liveUrl ?? live.Urls.First());
            Environment.SetEnvironmentVariable("WELTENOR_TEST_URL", test.Urls.First());
            Environment.SetEnvironmentVariable("WELTENOR_UPDATE_URL", live.Urls.First() + "/update/weltenor.apk");
            Driver = Driver.Start();
            if (login)
            {
                Run("type txtUsername jdoe");
                Run("enter txtPassword secret");
                WaitFor("=== Overview ===");
            }
        }

        static (WebApplication, Store) StartServer(Action<JsonNode> change)
        {
            var args = new[] { "--urls", "http://127.0.0.1:0" };
            if (change != null)
            {
                var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
                change(data);
                var file = Path.GetTempFileName();
                File.WriteAllText(file, data.ToJsonString());
                args = args.Append("--data").Append(file).ToArray();
            }
            var app = WarehouseServer.Create(args);
            app.StartAsync().GetAwaiter().GetResult();
            return (app, app.Services.GetRequiredService<Store>());
        }

        public string Run(string command) => Driver.Run(command);

        /// <summary>What the live server holds of an item in a bin (codes as stored).</summary>
        public decimal Stock(string bin, string item) =>
            Live.Stock.Where(x => x.BinCode == bin && x.ItemNo == item).Sum(x => x.Quantity);

        /// <summary>Waits for the text and fails the test if it does not show.</summary>
        public string WaitFor(string text)
        {
            var screen = Driver.WaitFor(text);
            Assert.True(screen.Contains(text), $"expected \"{text}\" on screen:\n{screen}");
            return screen;
        }

        /// <summary>Runs the commands one after the other and waits for the text.</summary>
        public string Expect(string text, params string[] commands)
        {
            foreach (var command in commands) Run(command);
            return WaitFor(text);
        }

        public void Dispose()
        {
            Assert.Empty(Driver.Crashes);
            live.StopAsync().GetAwaiter().GetResult();
            test.StopAsync().GetAwaiter().GetResult();
        }
    }
}
