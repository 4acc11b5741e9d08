// Stands in for the phone / Android, the host that runs the app: starts the app as Android does
// (application, main activity, window, lifecycle), then reads one command a line and does what a
// finger would, and writes the screen after each step.
//   dotnet run --project stubs/AndroidHost -- [--server URL] [--data DIR] [--script FILE]
using System.Collections.Concurrent;
using System.Reflection;
using Android.App;
using KeyEvent = Android.Views.KeyEvent;
using Keycode = Android.Views.Keycode;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;

namespace AndroidHost;

static class Program
{
    const string Usage = "usage: AndroidHost [--server http://127.0.0.1:5080] [--data DIR] [--script FILE]";

    static int Main(string[] args)
    {
        string server = "http://127.0.0.1:5080";
        string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".cenovka-phone");
        string? script = null;
        for (int i = 0; i < args.Length; i++)
        {
            string? value = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i])
            {
                case "--server" when value != null: server = value.TrimEnd('/'); i++; break;
                case "--data" when value != null: data = value; i++; break;
                case "--script" when value != null: script = value; i++; break;
                default: Console.Error.WriteLine(Usage); return 2;
            }
        }

        Console.WriteLine($"[phone] data in {Path.GetFullPath(data)}, server {server}");
        var host = Boot(data, server);
        if (!host.Started)
        {
            Console.WriteLine("[phone] the app did not start");
            return 1;
        }
        host.Show();
        var ui = host.Ui;

        var input = new BlockingCollection<string?>();
        var reader = new Thread(() =>
        {
            if (script != null)
                foreach (var line in File.ReadLines(script))
                    input.Add(line);
            string? l;
            while ((l = Console.In.ReadLine()) != null)
            {
                input.Add(l);
                ui.Wake();
            }
            input.Add(null);
            ui.Wake();
        }) { IsBackground = true };
        reader.Start();

        while (true)
        {
            string? line;
            while (!input.TryTake(out line))
                if (!ui.RunOne())
                {
                    host.Sync();
                    ui.Wait(TimeSpan.FromMilliseconds(100));
                }
            line = line?.Trim() ?? "quit";
            if (line.Length == 0 || line.StartsWith('#'))
                continue;
            Console.WriteLine($"> {line}");
            host.Run(line);
            host.Show();
        }
    }

    /// <summary>Turns the phone on and starts the app on it, as Android does.</summary>
    internal static Host Boot(string data, string server)
    {
        // The program's setting for where the cluster config is downloaded from.
        Environment.SetEnvironmentVariable("CENOVKA_CLUSTER_CONFIG_HOST", server);
        var ui = new UiThread();
        DispatcherProvider.SetCurrent(ui);
        HttpWatch.Start();
        var assembly = typeof(ZenbeFen.MainApplication).Assembly;
        var browser = new Browser(assembly);
        Phone.Install(ui, data, assembly, browser);
        var host = new Host(ui, assembly, browser);
        ui.Dispatch(host.Start);
        host.Settle();
        return host;
    }
}

sealed class Host(UiThread ui, Assembly assembly, Browser browser)
{
    const string Help = """
        commands:
          tap <button text | x:Name | AutomationId>   buttons, tappable areas, toolbar items
          type <entry x:Name | placeholder> <text>
          pick <picker x:Name | title> <item>
          select <row text>                           tap a list row
          swipe left|right <row text>                 right runs the row's left swipe items, left its right ones
          answer <button>                             the open alert, action sheet or prompt
          back | menu | scan [scan code] | quit
        """;

    readonly Dialogs dialogs = new();
    readonly Screen screen = new();
    MauiContext context = null!;
    Activity activity = null!;
    Window window = null!;
    bool stopped;

    IWindow Lifecycle => window;

    public bool Started => window != null;

    /// <summary>What Android does at launch: the application, the main activity, its window, then started and resumed.</summary>
    public void Start()
    {
        string ns = assembly.GetName().Name!;
        var application = (MauiApplication)Activator.CreateInstance(assembly.GetType($"{ns}.MainApplication", true)!,
            [IntPtr.Zero, default(Android.Runtime.JniHandleOwnership)])!;
        application.OnCreate();
        activity = (Activity)Activator.CreateInstance(assembly.GetType($"{ns}.MainActivity", true)!)!;
        Protected(activity, "OnCreate", [typeof(Android.OS.Bundle)], [null]);
        context = new MauiContext(new WindowServices(application.Services, dialogs));
        window = (Window)application.Application.CreateWindow(new ActivationState(context));
        window.Handler = new NativeView(context, ui);
        Sync();
        Lifecycle.Created();   // Application.OnStart
        Lifecycle.Activated();
        browser.Leaving = () => { if (!stopped) { stopped = true; Lifecycle.Deactivated(); Lifecycle.Stopped(); } };  // OnSleep
        browser.Returning = () => { if (stopped) { stopped = false; Lifecycle.Resumed(); Lifecycle.Activated(); } };  // OnResume
    }

    static void Protected(object target, string method, Type[] types, object?[] args) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, types)!
            .Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);

    readonly System.Runtime.CompilerServices.ConditionalWeakTable<WebView, WebViewSource> webSources = new();

    /// <summary>
    /// Pages shown since the last look get their native view (so they can navigate and show
    /// alerts); a WebView of the shown page given a new address loads it.
    /// </summary>
    public void Sync()
    {
        if (window == null)
            return;
        NativeView.Attach(window.Page, context, ui);
        foreach (var modal in window.Navigation.ModalStack)
            NativeView.Attach(modal, context, ui);
        if (Screen.Shown(window, out _) is not { } page)
            return;
        foreach (var web in Screen.Descendants(page).OfType<WebView>())
            if (web.Source != null && (!webSources.TryGetValue(web, out var seen) || seen != web.Source))
            {
                webSources.AddOrUpdate(web, web.Source);
                if (web.Source is UrlWebViewSource { Url: { } url })
                    browser.Load(web, url);
            }
    }

    public void Settle() => ui.RunUntilIdle(
        appBusy: () => { Sync(); return window != null && BusyShown(); },
        alertOpen: () => dialogs.Open.Count > 0);

    bool BusyShown() => Screen.Shown(window, out _) is { } page &&
        (page.IsBusy || Screen.Descendants(page).Any(e => e is ActivityIndicator { IsRunning: true } && Shows(e, page)));

    // Visible itself and through every parent up to the page.
    static bool Shows(Element e, Page page)
    {
        for (var element = e; element != null && element != page; element = element.Parent)
            if (element is VisualElement { IsVisible: false })
                return false;
        return true;
    }

    public UiThread Ui => ui;

    public void Show()
    {
        if (window == null)
            return;
        Console.WriteLine(ScreenText());
        Console.WriteLine();
    }

    /// <summary>The screen as text.</summary>
    public string ScreenText()
    {
        Sync();
        return screen.Render(window, dialogs);
    }

    /// <summary>One command, as a finger does it, and the phone left to settle.</summary>
    public void Run(string line)
    {
        ui.Dispatch(() => Do(line));
        Settle();
    }

    public void Do(string line)
    {
        string verb = line.Split(' ')[0].ToLowerInvariant(), rest = line[verb.Length..].Trim();
        screen.Render(window, dialogs);
        if (dialogs.Open.Count > 0 && verb is "tap" or "pick" or "select" or "swipe" or "menu" or "scan")
        {
            Say("a dialog is open: answer it");
            return;
        }
        switch (verb)
        {
            case "tap": Tap(rest); break;
            case "type": Type(rest); break;
            case "pick": Pick(rest); break;
            case "select": if (Find(rest, i => i.Kind == "row") is { } row) Select(row); break;
            case "swipe": Swipe(rest); break;
            case "answer" when dialogs.Open.Count == 0: Say("no dialog is open"); break;
            case "answer": if (!dialogs.Answer(rest)) Say($"no button {rest}"); break;
            case "back": Back(); break;
            case "menu": if (Flyout() is { } f) f.IsPresented = !f.IsPresented; else Say("no menu"); break;
            case "scan": Scan(rest); break;
            case "quit": Quit(); break;
            default: Console.WriteLine(Help); break;
        }
    }

    static void Say(string text) => Console.WriteLine($"[phone] {text}");

    FlyoutPage? Flyout() => window.Page as FlyoutPage;

    Item? Find(string what, Func<Item, bool> kind)
    {
        var items = screen.Items.Where(kind).ToList();
        bool Is(string? s) => s != null && s.Trim().Equals(what, StringComparison.OrdinalIgnoreCase);
        var found = items.FirstOrDefault(i => Is(i.Text)) ?? items.FirstOrDefault(i => Is(i.Name) || Is(i.Element.AutomationId))
            ?? items.FirstOrDefault(i => what.Length > 0 && i.Text.Contains(what, StringComparison.OrdinalIgnoreCase));
        if (found == null)
            Say($"nothing to do that on: {what}");
        return found;
    }

    /// <summary>The longest start of the words that names a target; the rest is the value.</summary>
    (Item? Target, string Value) FindWithValue(string rest, Func<Item, bool> kind, Func<Element, string?> label, bool emptyValue = false)
    {
        var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // An entry named by all the words is left empty, as its clear button does.
        for (int k = emptyValue ? words.Length : words.Length - 1; k >= 1; k--)
        {
            string key = string.Join(' ', words[..k]);
            bool Is(string? s) => s != null && s.Trim().Equals(key, StringComparison.OrdinalIgnoreCase);
            // "#n" is the n-th of them on the screen, for one that has no name.
            var nth = key.StartsWith('#') && int.TryParse(key[1..], out var n) ? screen.Items.Where(kind).ElementAtOrDefault(n - 1) : null;
            if ((nth ?? screen.Items.FirstOrDefault(i => kind(i) && (Is(i.Name) || Is(i.Element.AutomationId) || Is(label(i.Element))))) is { } item)
                return (item, string.Join(' ', words[k..]));
        }
        Say($"nothing to do that on: {rest}");
        return (null, "");
    }

    void Tap(string what)
    {
        if (Find(what, i => i.Kind is "button" or "imagebutton" or "tap" or "toolbar" or "label" or "row" or "switch") is not { } item)
            return;
        switch (item.Element)
        {
            case VisualElement { IsEnabled: false }: Say($"{what} is disabled"); break;
            case IButton b: b.Pressed(); b.Released(); b.Clicked(); break;
            case MenuItem { IsEnabled: false }: Say($"{what} is disabled"); break;
            case MenuItem m: ((IMenuItemController)m).Activate(); break;
            case Switch s: s.IsToggled = !s.IsToggled; break;
            case var _ when item.Kind == "row": Select(item); break;
            default: if (!Tapped(item.Element)) Say($"nothing happens on {what}"); break;
        }
    }

    /// <summary>A tap on an element goes to the nearest tap gesture at or above it.</summary>
    static bool Tapped(Element? e)
    {
        for (; e != null && e is not Page; e = e.Parent)
            if (e is View { IsEnabled: true } v && v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault(g => g.NumberOfTapsRequired == 1) is { } tap)
            {
                typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!
                    .Invoke(tap, BindingFlags.DoNotWrapExceptions, null, [v, null], null);
                return true;
            }
        return false;
    }

    void Type(string rest)
    {
        if (dialogs.Open.LastOrDefault() is { Prompt: not null })
        {
            dialogs.PromptText = rest.StartsWith("prompt ", StringComparison.OrdinalIgnoreCase) ? rest[7..] : rest;
            return;
        }
        var (item, text) = FindWithValue(rest, i => i.Element is InputView, e => ((InputView)e).Placeholder, true);
        if (item?.Element is not InputView input)
            return;
        if (!input.IsEnabled || input.IsReadOnly)
        {
            Say($"{rest} is read-only");
            return;
        }
        ((IView)input).IsFocused = true;
        input.Text = text;
        ((IView)input).IsFocused = false;
    }

    void Pick(string rest)
    {
        var (item, choice) = FindWithValue(rest, i => i.Element is Picker, e => ((Picker)e).Title);
        if (item?.Element is not Picker picker)
            return;
        var items = picker.Items.ToList();
        int index = items.FindIndex(s => s.Equals(choice, StringComparison.OrdinalIgnoreCase));
        if (index < 0)
            index = items.FindIndex(s => s.Contains(choice, StringComparison.OrdinalIgnoreCase));
        if (index < 0)
            Say($"{choice} is not in the list: {string.Join(", ", items)}");
        else
            picker.SelectedIndex = index;
    }

    void Select(Item row)
    {
        switch (row.Owner)
        {
            case ListView lv when row.Group >= 0: lv.NotifyRowTapped(row.Group, row.Index, (Cell)row.Element); break;
            case ListView lv: lv.NotifyRowTapped(row.Index, (Cell)row.Element); break;
            case ItemsView when Screen.Descendants(row.Element).Any(e => e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()):
                Tapped(Screen.Descendants(row.Element).First(e => e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()));
                break;
            case SelectableItemsView { SelectionMode: SelectionMode.Single } sv: sv.SelectedItem = row.Row; break;
            case SelectableItemsView { SelectionMode: SelectionMode.Multiple } sv:
                if (!sv.SelectedItems.Remove(row.Row!)) sv.SelectedItems.Add(row.Row!);
                break;
            default: Say("the row does not react"); break;
        }
    }

    void Swipe(string rest)
    {
        var side = rest.Split(' ')[0].ToLowerInvariant();
        if (side is not ("left" or "right") || Find(rest[side.Length..].Trim(), i => i.Kind == "row") is not { } row)
        {
            if (side is not ("left" or "right")) Console.WriteLine(Help);
            return;
        }
        if (Screen.Descendants(row.Element).OfType<SwipeView>().FirstOrDefault() is not { } swipeView)
        {
            Say("the row does not swipe");
            return;
        }
        // A finger moving right reveals the left items, moving left the right ones.
        var direction = side == "right" ? SwipeDirection.Right : SwipeDirection.Left;
        var items = side == "right" ? swipeView.LeftItems : swipeView.RightItems;
        var swipe = (ISwipeView)swipeView;
        swipe.SwipeStarted(new SwipeViewSwipeStarted(direction));
        swipe.SwipeChanging(new SwipeViewSwipeChanging(direction, side == "right" ? swipeView.Threshold : -swipeView.Threshold));
        if (items?.OfType<Microsoft.Maui.ISwipeItem>().FirstOrDefault() is { } item)
            item.OnInvoked();
        else
            Say($"nothing on that side of {row.Text}");
        swipe.SwipeEnded(new SwipeViewSwipeEnded(direction, false));
    }

    void Back()
    {
        // The open drawer closes first; then MAUI's own back (modal pages, the navigation stack);
        // what it leaves goes to the activity's back callbacks (the app's BackPress).
        if (window.Navigation.ModalStack.Count == 0 && Flyout() is { IsPresented: true } f)
            f.IsPresented = false;
        else if (!Lifecycle.BackButtonClicked())
            activity.OnBackPressedDispatcher.OnBackPressed();
    }

    void Scan(string rest)
    {
        int code;
        if (!int.TryParse(rest, out code))
        {
            var isScanCode = assembly.GetTypes().FirstOrDefault(t => t.Name == "ScanCodeHelper")?.GetMethod("IsActivateEanScannerCode");
            code = Enumerable.Range(0, 1024).FirstOrDefault(c => isScanCode?.Invoke(null, [c]) is true, -1);
            if (code < 0)
            {
                Say("scan: give the scanner key's scan code");
                return;
            }
        }
        // The scanner key is a maker's key with no name in Keycode; its scan code tells it apart.
        if (!activity.OnKeyDown((Keycode)1000, new KeyEvent(code)))
            Say($"key with scan code {code} not handled");
    }

    void Quit()
    {
        // The user leaves the app and Android ends it: paused, stopped (Application.OnSleep), destroyed.
        if (!stopped)
        {
            Lifecycle.Deactivated();
            Lifecycle.Stopped();
        }
        ui.RunUntilIdle(() => false, () => false, capMs: 1000);
        Lifecycle.Destroying();
        Say("app closed");
        Console.Out.Flush();
        Environment.Exit(0);
    }
}
