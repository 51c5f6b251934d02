// Stand-in for the vendor's REST tunables (Alchemy.RestApi RestTunables): GET /api/configs/ and
// GET /api/configs/{id}/, answered from configs.json in the data folder, a JSON array of
// { "id": ..., "category": ..., "value": ... }. The file is read on every request.
using System.Text.Json.Nodes;

namespace VendorCloud.Endpoints;

public static class ConfigsEndpoints
{
    public static void MapConfigs(this IEndpointRouteBuilder app, string dataFolder)
    {
        string file = Path.Combine(dataFolder, "configs.json");

        app.MapGet("/api/configs/", () => Results.Json(Read(file)));

        app.MapGet("/api/configs/{id}/", (string id) =>
            Read(file).FirstOrDefault(config => (string)config?["id"] == id) is JsonNode config
                ? Results.Json(config)
                : Results.Json(new { id = "not_found", message = $"No config {id}." }, statusCode: 404));
    }

    private static JsonArray Read(string file) =>
        File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file))!.AsArray() : new JsonArray();
}
