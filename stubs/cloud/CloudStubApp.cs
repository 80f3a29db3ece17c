// Stand-in for the vendor cloud's web API and relay: account sign-in (api/cloudauth/GetTokenCI,
// accounts from cloudsettings.json), the licence server (api/cloudauth/getlics, always no
// licences), updates and plugin downloads (api/Update, from the folders under "Files"), usage
// data (api/Analyse, kept in memory), the home server's WebSocket at "/" and the phone app's side
// of the relay (/app/..., see Relay.cs).
using System.IO.Compression;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace CloudStub;

public static class CloudStubApp
{
    /// <summary>Answers keep the property names as written, as the home server reads them.</summary>
    static readonly JsonSerializerOptions Plain = new();

    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Configuration.AddJsonFile("cloudsettings.json", optional: true).AddCommandLine(args);
        var app = builder.Build();
        var accounts = app.Configuration.GetSection("Accounts").GetChildren().ToList();
        var relay = new Relay(app.Configuration.GetValue("AppClients", 1));
        string files = Path.Combine(app.Environment.ContentRootPath, app.Configuration["Files"] ?? "files");
        var usage = new List<JsonNode>();

        app.UseWebSockets();
        app.MapGet("/", (HttpContext ctx) => ctx.WebSockets.IsWebSocketRequest
            ? relay.Accept(ctx, t => accounts.FirstOrDefault(a => !string.IsNullOrEmpty(t) && a["Token"] == t)?["CustomerID"])
            : ctx.Response.WriteAsync("Cloud-Stand-in: WebSocket des Heimservers hier, App unter /app/..., REST unter /api/..."));

        // The phone app's side of the relay.
        app.MapPost("/app/send/{classname}", async (string classname, HttpRequest req) =>
        {
            string body = await new StreamReader(req.Body).ReadToEndAsync();
            return await relay.SendFromApp(classname, string.IsNullOrWhiteSpace(body) ? new JsonObject() : JsonNode.Parse(body));
        });
        app.MapGet("/app/received", (string classname) => Results.Text(relay.Received(classname).ToJsonString(Relay.Readable), "application/json"));
        app.MapGet("/app/status", () => Results.Json(relay.Status(), Plain));
        app.MapPost("/app/clients", (int count) => relay.AppClients = count);
        app.MapPost("/app/heartbeats", (bool answer) => relay.AnswerHeartbeats = answer);

        // Account sign-in and licences. An account is Email, Password, CustomerID and Token.
        app.MapPost("/api/cloudauth/GetTokenCI", async (HttpRequest req) =>
        {
            var form = await req.ReadFormAsync();
            var account = accounts.FirstOrDefault(a => !string.IsNullOrEmpty(form["email"]) && a["Email"] == form["email"] && a["Password"] == form["password"]);
            return account == null ? Results.Unauthorized() : Results.Json(new { CustomerID = account["CustomerID"], TokenCC = account["Token"] }, Plain);
        });
        app.MapPost("/api/cloudauth/getlics", () => Results.Text("[]", "application/json"));

        // Updates: files/update/<runtime>/<version>/ and files/plugins/<name>/<version>/, each
        // folder sent as a zip.
        app.MapGet("/api/Update/GetVersion", (string installedversion, string runtime) =>
        {
            var installed = Version.Parse(installedversion);
            var newest = Newest(Path.Combine(files, "update", runtime));
            return (newest > installed ? "1;" : "0;") + "Version " + (newest ?? installed);
        });
        app.MapGet("/api/Update/download", (string runtime) =>
        {
            string dir = Path.Combine(files, "update", runtime);
            return Zip(Path.Combine(dir, Newest(dir)?.ToString() ?? "-"), "seltefen.zip");
        });
        app.MapGet("/api/Update/GetPlugins", () => Results.Json(
            Folders(Path.Combine(files, "plugins")).Select(d => new { name = Path.GetFileName(d), newestVersion = Newest(d)?.ToString() }).Where(p => p.newestVersion != null), Plain));
        app.MapGet("/api/Update/DownloadPlugin", (string name, string version) =>
            Path.GetFileName(name) != name || Path.GetFileName(version) != version
                ? Results.BadRequest()
                : Zip(Path.Combine(files, "plugins", name, version), name + ".zip"));

        // Usage data, readable at api/Analyse/received.
        app.MapPost("/api/Analyse/send", async (HttpRequest req) =>
        {
            var entry = new JsonObject { ["Received"] = DateTime.UtcNow, ["Query"] = req.QueryString.Value, ["Data"] = await JsonNode.ParseAsync(req.Body) };
            lock (usage) usage.Add(entry);
            return Results.Ok();
        });
        app.MapGet("/api/Analyse/received", () =>
        {
            lock (usage) return Results.Text(new JsonArray(usage.Select(x => x.DeepClone()).ToArray()).ToJsonString(Relay.Readable), "application/json");
        });
        return app;
    }

    static string[] Folders(string dir) => Directory.Exists(dir) ? Directory.GetDirectories(dir) : [];

    static Version Newest(string dir) => Folders(dir).Select(d => Version.TryParse(Path.GetFileName(d), out var v) ? v : null).Max();

    static IResult Zip(string dir, string name)
    {
        if (!Directory.Exists(dir)) return Results.NotFound();
        var zip = new MemoryStream();
        ZipFile.CreateFromDirectory(dir, zip);
        zip.Position = 0;
        return Results.File(zip, "application/zip", name);
    }
}
