// Stand-in for the servers the back end talks to, all in one small web app: the device alarm API,
// the Omnia events API, and the providers' feeds (Waze, Qpro, TomTom) served from the files of the
// folder given by --feeds. State is kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

public static class StubServer
{
    public static void Main(string[] args) => Create(args).Run();

    /// <summary>
    /// Takes --urls and --feeds (default: the folder "feeds").
    /// </summary>
    public static WebApplication Create(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var feeds = app.Configuration["feeds"] ?? "feeds";
        var alarms = new List<JsonObject>();
        var events = new List<JsonObject>();
        var nextCode = 1;
        var gate = new object();

        // Device alarm API: keeps and logs each body, with the token it came with.
        app.MapPost("/{type}/{uid}/alarms", (string type, string uid, string token, JsonNode body) =>
        {
            Console.WriteLine($"POST {type}/{uid}/alarms {body.ToJsonString()}");
            lock (gate)
            {
                alarms.Add(new JsonObject { ["type"] = type, ["uid"] = uid, ["token"] = token, ["body"] = body });
            }
            return Results.StatusCode(201);
        });
        app.MapGet("/alarms", () => { lock (gate) { return new JsonArray(alarms.Select(a => a.DeepClone()).ToArray()); } });

        // Omnia events API.
        app.MapGet("/events", () => { lock (gate) { return new JsonArray(events.Select(e => e.DeepClone()).ToArray()); } });
        app.MapPost("/events", (JsonArray sent) =>
        {
            lock (gate)
            {
                // One report an event sent, in order; a known event code replaces that event.
                return new JsonArray(sent.Select(node =>
                {
                    var e = node.AsObject();
                    if (string.IsNullOrWhiteSpace((string)e["Description"]) || e["StartTime"]?["Value"] == null)
                    {
                        return (JsonNode)Report(null, (string)e["Uuid"], "400", "Description and start time are required");
                    }
                    var code = (string)e["EventCode"];
                    var index = events.FindIndex(s => (string)s["EventCode"] == code);
                    if (code == null || index < 0)
                    {
                        e["EventCode"] = code = (nextCode++).ToString();
                    }
                    e["IsActive"] = true;
                    if (index < 0)
                    {
                        events.Add(e.DeepClone().AsObject());
                    }
                    else
                    {
                        events[index] = e.DeepClone().AsObject();
                    }
                    Console.WriteLine($"Event {code} {(index < 0 ? "added" : "updated")}: {e["Uuid"]}");
                    return Report(code, (string)e["Uuid"], index < 0 ? "201" : "200");
                }).ToArray());
            }
        });
        app.MapPost("/events/close", (JsonArray closed) =>
        {
            lock (gate)
            {
                // An event sent without its code closes the events of its Uuid.
                foreach (var e in closed.SelectMany(c => events.Where(e => (string)c["EventCode"] is string code
                    ? (string)e["EventCode"] == code : (string)e["Uuid"] == (string)c["Uuid"])))
                {
                    e["IsActive"] = false;
                    Console.WriteLine($"Event {e["EventCode"]} closed: {e["Uuid"]}");
                }
            }
            return Results.Ok();
        });

        // Provider feeds, e.g. /feeds/waze.json.
        app.MapGet("/feeds/{**path}", (string path) =>
            Results.File(Path.GetFullPath(Path.Combine(feeds, path)), "application/json"));
        return app;
    }

    private static JsonObject Report(string code, string title, string status, params string[] errors) => new JsonObject
    {
        ["EvtCode"] = code,
        ["EvtTitle"] = title,
        ["HttpStatus"] = status,
        ["Errors"] = new JsonArray(errors.Select(e => (JsonNode)e).ToArray())
    };
}
