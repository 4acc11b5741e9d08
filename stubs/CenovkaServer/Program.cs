// Stands in for the maker's server (and the sign-in service), written from the app's calls in
// src/ZenbeFen: an ASP.NET Core app on 127.0.0.1 only that serves the auditor-batches API, the
// cluster config file and the sign-in stand-in over a small store loaded from a data folder.
//
//   dotnet run --project stubs/CenovkaServer -- [--port 5080] [--data DIR] [--save-dir DIR]
//                                               [--blob-endpoint http://127.0.0.1:10000/devstoreaccount1]
using System.Net;
using CenovkaServer;

string dataDir = Path.Combine(AppContext.BaseDirectory, "data");
string saveDir = null;
string blobEndpoint = BlobSas.DefaultEndpoint;
var port = 5080;

for (var i = 0; i < args.Length; i++)
{
    string Value() => i + 1 < args.Length ? args[++i] : throw new ArgumentException($"{args[i]} needs a value");
    switch (args[i])
    {
        case "--port": port = int.Parse(Value()); break;
        case "--data": dataDir = Path.GetFullPath(Value()); break;
        case "--save-dir": saveDir = Path.GetFullPath(Value()); break;
        case "--blob-endpoint": blobEndpoint = Value(); break;
        case "--help":
        case "-h":
            Console.WriteLine("CenovkaServer [--port 5080] [--data DIR] [--save-dir DIR] [--blob-endpoint URL]");
            return 0;
        default:
            Console.Error.WriteLine($"Unknown argument '{args[i]}'. Use --help.");
            return 2;
    }
}
if (saveDir != null && string.Equals(saveDir.TrimEnd('/'), dataDir.TrimEnd('/'), StringComparison.Ordinal))
{
    Console.Error.WriteLine("--save-dir must not be the data folder it loads from.");
    return 2;
}

var baseUrl = $"http://127.0.0.1:{port}";
var store = Store.Load(dataDir, saveDir);
var tokens = new TokenService(baseUrl, store.Config);
var blobs = new BlobSas(blobEndpoint, store.Config.SasLifetimeMinutes);

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port));
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
builder.Logging.AddSimpleConsole(o => { o.SingleLine = true; o.TimestampFormat = "HH:mm:ss "; });

var app = builder.Build();
app.Logger.LogInformation("data {Data}, save {Save}, blob storage {Blob}, listening on {Url}", dataDir, saveDir ?? "(none)", blobs.Endpoint, baseUrl);

// One line per request: method, path (no query: it may carry tokens), status.
app.Use(async (context, next) =>
{
    await next();
    app.Logger.LogInformation("{Method} {Path} -> {Status}", context.Request.Method, context.Request.Path, context.Response.StatusCode);
});
app.UseBearerCheck(store, tokens);
app.MapSignIn(store, tokens, baseUrl);
app.MapAuditorBatchesApi(store, blobs);
// Sets the server's clock ahead of (or, negative, behind) this machine's, e.g. to show the app's check of a device clock running behind.
app.MapPut("/clock-offset/{minutes:int}", (int minutes) => { store.ClockOffset = TimeSpan.FromMinutes(minutes); return Results.Ok(); });
app.MapGet("/", () => Results.Text($"Stand-in for the Cenovka server. Cluster config: {baseUrl}/cenovka-config/ReleaseEU-config.json"));

app.Run();
return 0;
