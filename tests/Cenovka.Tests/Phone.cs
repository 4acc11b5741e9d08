using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using AndroidHost;

namespace Cenovka.Tests;

[CollectionDefinition("phone")]
public class PhoneCollection : ICollectionFixture<Phone>
{
}

/// <summary>
/// The app started once on the host that plays the phone, its UI thread a thread of its own; the
/// tests touch the app only on that thread. The server replacement runs beside it with its shipped
/// data, and blob storage is the Azurite that .ci/run starts.
/// </summary>
public sealed class Phone : IDisposable
{
    private readonly BlockingCollection<Action> _work = new();
    private readonly Thread _thread;
    private readonly Process _server;
    private Host _host = null!;

    public Phone()
    {
        DataFolder = Directory.CreateTempSubdirectory("cenovka-phone-").FullName;
        Server = StartServer(out _server);
        var started = new TaskCompletionSource();
        _thread = new Thread(() =>
        {
            _host = AndroidHost.Program.Boot(DataFolder, Server);
            StartScreen = _host.ScreenText();
            started.SetResult();
            while (!_work.IsCompleted)
            {
                if (_work.TryTake(out var work, 20))
                    work();
                while (_host.Ui.RunOne())
                {
                }
            }
        }) { IsBackground = true };
        _thread.Start();
        started.Task.Wait();
    }

    public string DataFolder { get; }

    /// <summary>The screen the app showed when it had started.</summary>
    public string StartScreen { get; private set; } = "";

    /// <summary>The server replacement's address.</summary>
    public string Server { get; }

    /// <summary>Does what a finger would (a host command) and answers the screen as text.</summary>
    public string Run(string command) => On(() =>
    {
        _host.Run(command);
        return _host.ScreenText();
    });

    public string Screen() => On(_host.ScreenText);

    /// <summary>Signs in from the menu as the auditor of the server's data, choosing the first region if asked.</summary>
    public string SignIn()
    {
        Run("menu");
        var screen = Run("tap ChangeUser");
        return screen.Contains("[row] Europe (EU1)") ? Run("select Europe (EU1)") : screen;
    }

    /// <summary>Runs the function on the phone's UI thread.</summary>
    public T On<T>(Func<T> function)
    {
        var result = new TaskCompletionSource<T>();
        _work.Add(() =>
        {
            try
            {
                result.SetResult(function());
            }
            catch (Exception e)
            {
                result.SetException(e);
            }
        });
        return result.Task.GetAwaiter().GetResult();
    }

    public void Dispose()
    {
        _work.CompleteAdding();
        _server.Kill(true);
    }

    private static string StartServer(out Process server)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        // The server is built beside the tests, in the same configuration.
        var testFolder = new DirectoryInfo(AppContext.BaseDirectory);
        var root = testFolder;
        while (!File.Exists(Path.Combine(root.FullName, "Cenovka.sln")))
            root = root.Parent!;
        var serverDll = Path.Combine(root.FullName, "stubs", "CenovkaServer", "bin", testFolder.Parent!.Name, testFolder.Name, "CenovkaServer.dll");
        server = Process.Start(new ProcessStartInfo("dotnet", $"\"{serverDll}\" --port {port}") { RedirectStandardOutput = true, RedirectStandardError = true })!;
        server.OutputDataReceived += (_, _) => { };
        server.ErrorDataReceived += (_, _) => { };
        server.BeginOutputReadLine();
        server.BeginErrorReadLine();

        var address = $"http://127.0.0.1:{port}";
        using var http = new HttpClient();
        for (var i = 0; i < 200; i++)
        {
            try
            {
                if (http.GetAsync($"{address}/cenovka-config/ReleaseEU-config.json").Result.IsSuccessStatusCode)
                    return address;
            }
            catch (AggregateException)
            {
            }
            Thread.Sleep(100);
        }
        throw new InvalidOperationException("The server replacement did not start.");
    }
}
