/*
 * Starts the stub web app once for every test class in the "stub" collection and stops it after
 * them. The app serves the data folder beside the test binaries as feeds and logs only warnings.
 * Get fetches a path relative to the base address and parses it as a JSON array.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The stub web app, on the port that tests/appsettings.json names, serving tests/data as feeds.
    /// </summary>
    public sealed class StubFixture : IDisposable
    {
        private readonly WebApplication app;
        private readonly HttpClient client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:5791/") };

        public StubFixture()
        {
            app = StubServer.Create(new[] { "--urls", "http://127.0.0.1:5791", "--feeds", Path.Combine(AppContext.BaseDirectory, "data"), "--Logging:LogLevel:Default=Warning" });
            // Blocks until the server listens, so the first test can call it at once.
            app.StartAsync().Wait();
        }

        public JsonArray Get(string path) => JsonNode.Parse(client.GetStringAsync(path).Result).AsArray();

        public void Dispose() => app.StopAsync().Wait();
    }

    [CollectionDefinition("stub")]
    public class StubCollection : ICollectionFixture<StubFixture>
    {
    }
}
