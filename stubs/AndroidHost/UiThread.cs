// Stands in for the phone / Android, the host that runs the app: the UI thread (Android's main
// looper). One loop on the program's main thread runs all posted work, delayed work and timers;
// async continuations come back to it through a SynchronizationContext. Other threads only post.
using System.Diagnostics;
using Microsoft.Maui.Dispatching;

namespace AndroidHost;

sealed class UiThread : IDispatcher, IDispatcherProvider
{
    readonly Thread thread = Thread.CurrentThread;
    readonly object gate = new();
    readonly Queue<Action> ready = new();
    readonly List<(DateTime Due, long Seq, Action Work, bool Timer)> delayed = new();
    readonly AutoResetEvent wake = new(false);
    long seq;

    /// <summary>Work in flight outside the loop (HTTP requests, the browser); the host waits longer for it.</summary>
    public static int Outside;

    public UiThread() => SynchronizationContext.SetSynchronizationContext(new UiContext(this));

    public IDispatcher? GetForCurrentThread() => Thread.CurrentThread == thread ? this : null;

    public bool IsDispatchRequired => Thread.CurrentThread != thread;

    public bool Dispatch(Action action)
    {
        lock (gate) ready.Enqueue(action);
        wake.Set();
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action) => Delay(delay, action, false);

    bool Delay(TimeSpan delay, Action action, bool timer)
    {
        lock (gate) delayed.Add((DateTime.UtcNow + delay, seq++, action, timer));
        wake.Set();
        return true;
    }

    /// <summary>Delayed work still to come (timers that repeat are not waited for).</summary>
    bool Pending()
    {
        lock (gate) return delayed.Any(d => !d.Timer);
    }

    public IDispatcherTimer CreateTimer() => new Timer(this);

    /// <summary>Lets another thread (the one reading commands) wake the loop.</summary>
    public void Wake() => wake.Set();

    /// <summary>Runs one piece of work that is due; false when there is none.</summary>
    public bool RunOne()
    {
        Action? work = null;
        lock (gate)
        {
            if (ready.Count > 0)
                work = ready.Dequeue();
            else
            {
                var now = DateTime.UtcNow;
                int best = -1;
                for (int i = 0; i < delayed.Count; i++)
                    if (delayed[i].Due <= now && (best < 0 || delayed[i].Seq < delayed[best].Seq))
                        best = i;
                if (best >= 0)
                {
                    work = delayed[best].Work;
                    delayed.RemoveAt(best);
                }
            }
        }
        if (work == null)
            return false;
        try
        {
            work();
        }
        catch (Exception e)
        {
            // On a phone this would crash the app; here it is shown and the loop goes on.
            Console.WriteLine($"[phone] unhandled {e.GetType().Name}: {e.Message}");
            Console.WriteLine("        " + string.Join("\n        ", (e.StackTrace ?? "").Split('\n').Take(6)).TrimEnd());
        }
        return true;
    }

    /// <summary>Waits until work may be due, at most the given time.</summary>
    public void Wait(TimeSpan most)
    {
        TimeSpan wait = most;
        lock (gate)
        {
            if (ready.Count > 0)
                return;
            foreach (var d in delayed)
                if (d.Due - DateTime.UtcNow < wait)
                    wait = d.Due - DateTime.UtcNow;
        }
        if (wait > TimeSpan.Zero)
            wake.WaitOne(wait);
    }

    /// <summary>
    /// Runs the loop after a command until the app is idle: no work for `quiet`, nothing in flight
    /// outside (then up to `busyCap`), an alert waiting for an answer, or `cap` reached.
    /// </summary>
    public void RunUntilIdle(Func<bool> appBusy, Func<bool> alertOpen, int quietMs = 400, int capMs = 3000, int busyCapMs = 30000)
    {
        var clock = Stopwatch.StartNew();
        var lastWork = clock.ElapsedMilliseconds;
        while (true)
        {
            if (RunOne())
            {
                lastWork = clock.ElapsedMilliseconds;
                continue;
            }
            long quietFor = clock.ElapsedMilliseconds - lastWork;
            bool busy = Volatile.Read(ref Outside) > 0 || appBusy();
            bool pending = Pending();
            if (alertOpen() && quietFor >= 50 && Volatile.Read(ref Outside) == 0)
                break;
            if (!busy && !pending && quietFor >= quietMs)
                break;
            if (clock.ElapsedMilliseconds > (busy ? busyCapMs : capMs))
                break;
            Wait(TimeSpan.FromMilliseconds(20));
        }
    }

    sealed class UiContext(UiThread ui) : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object? state) => ui.Dispatch(() => d(state));

        public override void Send(SendOrPostCallback d, object? state)
        {
            if (!ui.IsDispatchRequired)
            {
                d(state);
                return;
            }
            using var done = new ManualResetEventSlim();
            ui.Dispatch(() => { try { d(state); } finally { done.Set(); } });
            done.Wait();
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    sealed class Timer(UiThread ui) : IDispatcherTimer
    {
        int generation;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning { get; private set; }
        public event EventHandler? Tick;

        public void Start()
        {
            IsRunning = true;
            Schedule(++generation);
        }

        public void Stop()
        {
            IsRunning = false;
            generation++;
        }

        void Schedule(int gen) => ui.Delay(Interval, () =>
        {
            if (!IsRunning || gen != generation)
                return;
            if (!IsRepeating)
                IsRunning = false;
            Tick?.Invoke(this, EventArgs.Empty);
            if (IsRunning && IsRepeating && gen == generation)
                Schedule(gen);
        }, IsRepeating);
    }
}

/// <summary>Counts the HTTP requests in flight (the app's and the browser's), from .NET's own diagnostics.</summary>
sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object?>>
{
    public static void Start() => DiagnosticListener.AllListeners.Subscribe(new HttpWatch());

    public void OnNext(DiagnosticListener listener)
    {
        if (listener.Name == "HttpHandlerDiagnosticListener")
            listener.Subscribe(this, name => name.StartsWith("System.Net.Http.HttpRequestOut", StringComparison.Ordinal));
    }

    public void OnNext(KeyValuePair<string, object?> e)
    {
        if (e.Key.EndsWith(".Start", StringComparison.Ordinal))
            Interlocked.Increment(ref UiThread.Outside);
        else if (e.Key.EndsWith(".Stop", StringComparison.Ordinal))
            Interlocked.Decrement(ref UiThread.Outside);
    }

    public void OnCompleted() { }
    public void OnError(Exception error) { }
}
