// Stand-in for the brand's edge gateway, which can't be had here: it takes BridaNix's security incidents
// on POST /api/security/incident, prints each one and appends it as a line to incidents.jsonl.
using System;
using System.IO;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var app = WebApplication.Create(args);
var gate = new object();
int recorded = 0;

app.MapPost("/api/security/incident", async (HttpRequest request) =>
{
    JsonElement incident;
    try
    {
        using JsonDocument doc = await JsonDocument.ParseAsync(request.Body);
        incident = doc.RootElement.Clone();
    }
    catch (JsonException)
    {
        return Results.BadRequest(new { error = "body is not JSON" });
    }
    if (incident.ValueKind != JsonValueKind.Object || !incident.TryGetProperty("violation_type", out _))
    {
        return Results.BadRequest(new { error = "violation_type is missing" });
    }

    string line = JsonSerializer.Serialize(incident);
    lock (gate)
    {
        File.AppendAllText("incidents.jsonl", line + Environment.NewLine);
        recorded++;
        Console.WriteLine($"Incident #{recorded}: {line}");
        return Results.Json(new { recorded }, statusCode: StatusCodes.Status201Created);
    }
});

app.Run("http://127.0.0.1:5080");
