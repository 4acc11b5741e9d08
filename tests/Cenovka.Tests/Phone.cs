using System.Collections.Concurrent;
using AndroidHost;

namespace Cenovka.Tests;

[CollectionDefinition("phone")]
public class PhoneCollection : ICollectionFixture<Phone>
{
}

/// <summary>
/// The app started once on the host that plays the phone, its UI thread a thread of its own; the
/// tests touch the app only on that thread.
/// </summary>
public sealed class Phone : IDisposable
{
    private readonly BlockingCollection<Action> _work = new();
    private readonly Thread _thread;
    private Host _host = null!;

    public Phone()
    {
        DataFolder = Directory.CreateTempSubdirectory("cenovka-phone-").FullName;
        var started = new TaskCompletionSource();
        _thread = new Thread(() =>
        {
            _host = AndroidHost.Program.Boot(DataFolder, "http://127.0.0.1:5080");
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

    /// <summary>Does what a finger would (a host command) and answers the screen as text.</summary>
    public string Run(string command) => On(() =>
    {
        _host.Run(command);
        return _host.ScreenText();
    });

    public string Screen() => On(_host.ScreenText);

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

    public void Dispose() => _work.CompleteAdding();
}
