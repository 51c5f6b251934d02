// Stand-in for the vendor's REST api as the player calls it (Alchemy.RestApi), answered from and
// stored in the data folder:
// - POST /api/login/ checks {username, password} against accounts.json ([{username, password}]) and
//   hands out a token; POST /api/logout/ ends it. Every other call needs a live X-Auth-Token.
// - GET /api/<list>/ serves <list>.json (parent_courses, courses, categories, tests, evaluations,
//   learning_plans, worksites (?name=), users (?user_id=eq:)) in one page; GET /api/worksites/{id}/,
//   /api/user/ (the signed-in account's entry of users.json by username), /api/employer_info/ and
//   /api/capabilities/ serve the matching entry or file; GET /api/users/{id}/active_courses/ serves
//   the list under that user id in active_courses.json ({"<id>": [{course, subscription}]}).
// - POST /api/users/unvalidated/ and /api/event_logs/ append what they are given, with an id, to
//   unvalidated_users.json and event_logs.json, and answer with it (the user with its worksite as an
//   object: the entry of worksites.json of that name, else just the name).
// A file that is missing is an empty list; a wrong sign-in or token is a 401 with {id, message}.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace VendorCloud.Endpoints;

public static class PlayerApiEndpoints
{
    private static readonly string[] Lists =
        ["parent_courses", "courses", "categories", "tests", "evaluations", "learning_plans"];

    public static void MapPlayerApi(this IEndpointRouteBuilder app, string dataFolder)
    {
        var tokens = new ConcurrentDictionary<string, string>();
        var writeLock = new object();
        string FileOf(string name) => Path.Combine(dataFolder, name + ".json");

        app.MapPost("/api/login/", (JsonObject body) =>
        {
            string username = (string)body?["username"];
            var account = Read(FileOf("accounts")).FirstOrDefault(a =>
                (string)a?["username"] == username && (string)a?["password"] == (string)body?["password"]);
            if (account == null) return Error(401, "invalid_credentials", "Wrong username or password.");

            string token = Guid.NewGuid().ToString("N");
            tokens[token] = username;
            return Results.Json(new JsonObject
            {
                ["token"] = token,
                ["expires_at"] = DateTime.UtcNow.AddHours(8).ToString("o"),
                ["password_expired"] = false,
                ["user"] = UserOf(FileOf("users"), username)
            });
        });

        app.MapPost("/api/logout/", (HttpRequest request) =>
            tokens.TryRemove(request.Headers["X-Auth-Token"].ToString(), out _)
                ? Results.Json(new JsonObject { ["logged_out"] = true })
                : Unauthorized());

        foreach (string list in Lists)
        {
            app.MapGet($"/api/{list}/", (HttpRequest request) =>
                Signed(request, tokens) ? Results.Json(Read(FileOf(list))) : Unauthorized());
        }

        app.MapGet("/api/worksites/", (HttpRequest request, string name) =>
            !Signed(request, tokens) ? Unauthorized()
            : Results.Json(new JsonArray(Read(FileOf("worksites"))
                .Where(w => name == null || string.Equals((string)w?["name"], name, StringComparison.OrdinalIgnoreCase))
                .Select(w => w.DeepClone()).ToArray())));

        app.MapGet("/api/worksites/{id:int}/", (HttpRequest request, int id) =>
            !Signed(request, tokens) ? Unauthorized()
            : Read(FileOf("worksites")).FirstOrDefault(w => (int?)w?["id"] == id) is JsonNode worksite
                ? Results.Json(worksite) : Error(404, "not_found", $"No worksite {id}."));

        app.MapGet("/api/users/", (HttpRequest request, string user_id) =>
            !Signed(request, tokens) ? Unauthorized()
            : Results.Json(new JsonArray(Read(FileOf("users"))
                .Where(u => user_id == null || "eq:" + (string)u?["user_id"] == user_id)
                .Select(u => u.DeepClone()).ToArray())));

        app.MapGet("/api/users/{id:int}/active_courses/", (HttpRequest request, int id) =>
            !Signed(request, tokens) ? Unauthorized()
            : Results.Json(ReadObject(FileOf("active_courses"))[id.ToString()]?.DeepClone() ?? new JsonArray()));

        app.MapGet("/api/user/", (HttpRequest request) =>
            tokens.TryGetValue(request.Headers["X-Auth-Token"].ToString(), out string username)
                ? Results.Json(UserOf(FileOf("users"), username)) : Unauthorized());

        app.MapGet("/api/employer_info/", () => Results.Json(ReadObject(FileOf("employer_info"))));

        app.MapGet("/api/capabilities/", (HttpRequest request) =>
            Signed(request, tokens) ? Results.Json(ReadObject(FileOf("capabilities"))) : Unauthorized());

        app.MapPost("/api/users/unvalidated/", (HttpRequest request, JsonObject body) =>
        {
            if (!Signed(request, tokens)) return Unauthorized();
            var stored = Append(FileOf("unvalidated_users"), body, writeLock);
            string worksite = (string)stored["worksite"];
            var user = stored.DeepClone().AsObject();
            user["worksite"] = Read(FileOf("worksites")).FirstOrDefault(w => (string)w?["name"] == worksite)?.DeepClone()
                ?? new JsonObject { ["type"] = "worksite", ["name"] = worksite };
            return Results.Json(user);
        });

        app.MapPost("/api/event_logs/", (HttpRequest request, JsonObject body) =>
            Signed(request, tokens) ? Results.Json(Append(FileOf("event_logs"), body, writeLock)) : Unauthorized());
    }

    private static bool Signed(HttpRequest request, ConcurrentDictionary<string, string> tokens) =>
        tokens.ContainsKey(request.Headers["X-Auth-Token"].ToString());

    private static IResult Unauthorized() => Error(401, "unauthorized", "A valid X-Auth-Token is required.");

    private static IResult Error(int status, string id, string message) =>
        Results.Json(new { id, message }, statusCode: status);

    private static JsonNode UserOf(string usersFile, string username) =>
        Read(usersFile).FirstOrDefault(u => (string)u?["username"] == username)?.DeepClone()
        ?? new JsonObject { ["id"] = 0, ["username"] = username };

    private static JsonNode Append(string file, JsonObject item, object writeLock)
    {
        lock (writeLock)
        {
            var list = Read(file);
            item["id"] = list.Count + 1;
            list.Add(item.DeepClone());
            File.WriteAllText(file, list.ToJsonString());
            return item;
        }
    }

    private static JsonArray Read(string file) =>
        File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file))!.AsArray() : new JsonArray();

    private static JsonNode ReadObject(string file) =>
        File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) : new JsonObject();
}
