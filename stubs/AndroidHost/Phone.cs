// Stands in for the phone / Android, the host that runs the app: the Essentials a phone supplies
// (file system, Wi-Fi connectivity, app and device info, display, vibration, main thread) and the
// browser that WebAuthenticator opens. On plain net10.0 their implementations throw
// NotImplementedInReferenceAssembly and their SetCurrent/SetDefault are internal: set by reflection.
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Authentication;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace AndroidHost;

static class Phone
{
    public static void Install(UiThread ui, string dataDir, Assembly app, Browser browser)
    {
        Set(typeof(FileSystem), "SetCurrent", new PhoneFileSystem(dataDir));
        Set(typeof(Connectivity), "SetCurrent", new WiFi());
        Set(typeof(AppInfo), "SetCurrent", new PhoneAppInfo(app));
        Set(typeof(DeviceInfo), "SetCurrent", new PhoneDeviceInfo());
        Set(typeof(DeviceDisplay), "SetCurrent", new Display());
        Set(typeof(Vibration), "SetDefault", new Vibrator());
        Set(typeof(Preferences), "SetDefault", new SharedPreferences(Path.Combine(dataDir, "shared_prefs.json")));
        Set(typeof(WebAuthenticator), "SetDefault", browser);
#pragma warning disable CS0612, CS0618
        Microsoft.Maui.Controls.DependencyService.Register<Microsoft.Maui.Controls.Internals.IFontNamedSizeService, NamedFontSizes>();
#pragma warning restore CS0612, CS0618
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.NonPublic | BindingFlags.Static)!
            .Invoke(null, [(Func<bool>)(() => !ui.IsDispatchRequired), (Action<Action>)(a => ui.Dispatch(a))]);
    }

    static void Set(Type essential, string setter, object implementation) =>
        essential.GetMethod(setter, BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [implementation]);

#pragma warning disable CS0612, CS0618
    // The text sizes (sp) Android gives the named sizes.
    sealed class NamedFontSizes : Microsoft.Maui.Controls.Internals.IFontNamedSizeService
    {
        public double GetNamedSize(Microsoft.Maui.Controls.NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            Microsoft.Maui.Controls.NamedSize.Micro => 10,
            Microsoft.Maui.Controls.NamedSize.Small or Microsoft.Maui.Controls.NamedSize.Default or Microsoft.Maui.Controls.NamedSize.Body => 14,
            Microsoft.Maui.Controls.NamedSize.Medium or Microsoft.Maui.Controls.NamedSize.Subtitle => 16,
            Microsoft.Maui.Controls.NamedSize.Large => 22,
            Microsoft.Maui.Controls.NamedSize.Title => 24,
            Microsoft.Maui.Controls.NamedSize.Header => 96,
            Microsoft.Maui.Controls.NamedSize.Caption => 12,
            _ => 14,
        };
    }
#pragma warning restore CS0612, CS0618

    sealed class PhoneFileSystem : IFileSystem
    {
        public PhoneFileSystem(string dataDir)
        {
            AppDataDirectory = Directory.CreateDirectory(Path.Combine(dataDir, "files")).FullName;
            CacheDirectory = Directory.CreateDirectory(Path.Combine(dataDir, "cache")).FullName;
            // On Android the home (UserProfile, MyDocuments) is the app's files folder: the SQLite store and photos go there.
            Environment.SetEnvironmentVariable("HOME", AppDataDirectory);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", AppDataDirectory);
        }

        public string CacheDirectory { get; }
        public string AppDataDirectory { get; }

        // The app package's files (Resources/Raw): the app assembly's folder.
        public Task<Stream> OpenAppPackageFileAsync(string filename) =>
            Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

        public Task<bool> AppPackageFileExistsAsync(string filename) =>
            Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
    }

    sealed class WiFi : IConnectivity
    {
        public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.WiFi];
        /// <summary>
        /// Always answers Wi-Fi with internet access, and ConnectivityChanged never fires; a phone
        /// reports its current network and raises the event when it changes.
        /// </summary>
        public NetworkAccess NetworkAccess => NetworkAccess.Internet;
        public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged { add { } remove { } }
    }

    sealed class PhoneAppInfo(Assembly app) : IAppInfo
    {
        readonly Version version = app.GetName().Version ?? new Version(1, 0);

        public string PackageName => app.GetName().Name!.ToLowerInvariant();
        public string Name => app.GetTypes().SelectMany(t => t.GetCustomAttributes<global::Android.App.ActivityAttribute>())
            .FirstOrDefault(a => a.MainLauncher)?.Label ?? app.GetName().Name!;
        public string VersionString => app.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0]
            ?? version.ToString(3);
        public Version Version => version;
        public string BuildString => Math.Max(1, version.Revision).ToString();
        /// <summary>
        /// Only writes a line; on Android this opens the app's settings screen.
        /// </summary>
        public void ShowSettingsUI() => Console.WriteLine("[phone] opens the app's settings");
        /// <summary>
        /// Always light; on a phone this follows the system's dark or light setting.
        /// </summary>
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    }

    sealed class PhoneDeviceInfo : IDeviceInfo
    {
        /// <summary>
        /// Fixed values; a real device reports its own model, maker, name and Android version, and
        /// a physical one is not Virtual.
        /// </summary>
        public string Model => "AndroidHost";
        public string Manufacturer => "AndroidHost";
        public string Name => "cenovka-phone";
        public string VersionString => "14";
        public Version Version => new(14, 0);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Virtual;
    }

    sealed class Display : IDeviceDisplay
    {
        bool keepScreenOn;

        public bool KeepScreenOn
        {
            get => keepScreenOn;
            // Only logs the change; on a phone, keeping this true stops the screen from turning
            // off.
            set
            {
                if (keepScreenOn != value)
                    Console.WriteLine($"[phone] keep screen on: {(value ? "on" : "off")}");
                keepScreenOn = value;
            }
        }

        /// <summary>
        /// A fixed portrait display, and MainDisplayInfoChanged never fires, whereas a phone raises
        /// it when the screen rotates.
        /// </summary>
        public DisplayInfo MainDisplayInfo => new(1080, 2400, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
        public event EventHandler<DisplayInfoChangedEventArgs>? MainDisplayInfoChanged { add { } remove { } }
    }

    /// <summary>Preferences (VersionTracking keeps its history there): a JSON file in the data folder.</summary>
    sealed class SharedPreferences(string file) : IPreferences
    {
        readonly Dictionary<string, Dictionary<string, string>> all = File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file))! : new();

        Dictionary<string, string> Of(string? shared) =>
            all.TryGetValue(shared ?? "", out var d) ? d : all[shared ?? ""] = new();

        void Save() => File.WriteAllText(file, JsonSerializer.Serialize(all));

        public bool ContainsKey(string key, string? sharedName = null) => Of(sharedName).ContainsKey(key);
        public void Remove(string key, string? sharedName = null) { Of(sharedName).Remove(key); Save(); }
        public void Clear(string? sharedName = null) { Of(sharedName).Clear(); Save(); }

        public void Set<T>(string key, T value, string? sharedName = null)
        {
            if (value == null) Of(sharedName).Remove(key);
            else Of(sharedName)[key] = value is DateTime d ? d.ToBinary().ToString() : Convert.ToString(value, CultureInfo.InvariantCulture)!;
            Save();
        }

        public T Get<T>(string key, T defaultValue, string? sharedName = null)
        {
            if (!Of(sharedName).TryGetValue(key, out var text))
                return defaultValue;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)(type == typeof(DateTime) ? DateTime.FromBinary(long.Parse(text))
                : type == typeof(DateTimeOffset) ? DateTimeOffset.Parse(text, CultureInfo.InvariantCulture)
                : Convert.ChangeType(text, type, CultureInfo.InvariantCulture));
        }
    }

    sealed class Vibrator : IVibration
    {
        public bool IsSupported => true;
        public void Vibrate() => Vibrate(TimeSpan.FromMilliseconds(500));
        /// <summary>
        /// Only writes the duration; a phone runs its vibration motor for that long, and Cancel
        /// here stops nothing.
        /// </summary>
        public void Vibrate(TimeSpan duration) => Console.WriteLine($"[phone] vibrates {duration.TotalMilliseconds:0} ms");
        public void Cancel() { }
    }
}

/// <summary>
/// The browser: the one WebAuthenticator opens: it requests the address, follows the server's redirects
/// and, at the redirect to the app's callback scheme, starts the activity whose intent filter
/// takes that scheme (with the address as the intent's data) and hands the result back.
/// While the browser is in front the app's window is stopped (OnSleep) and then resumed (OnResume).
/// It is also the engine of the app's WebViews (see <see cref="Load"/>).
/// </summary>
sealed class Browser(Assembly app) : IWebAuthenticator
{
    public Action? Leaving, Returning;

    public Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions options) => AuthenticateAsync(options, default);

    /// <summary>
    /// No page is shown and no user types anything: only HTTP redirects are followed, so any answer
    /// that is not a redirect, such as a sign-in form, ends the sign-in as cancelled, where a
    /// phone's browser would let the user fill it in.
    /// </summary>
    public async Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions options, CancellationToken cancellationToken)
    {
        var callbackScheme = options.CallbackUrl?.Scheme ?? throw new ArgumentNullException(nameof(options.CallbackUrl));
        Console.WriteLine($"[browser] opens {options.Url}");
        Leaving?.Invoke();
        Interlocked.Increment(ref UiThread.Outside);
        string? callback = null, failure = null;
        try
        {
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = true }) { Timeout = TimeSpan.FromSeconds(30) };
            var address = options.Url!;
            for (int hop = 0; hop < 10 && callback == null && failure == null; hop++)
            {
                using var response = await http.GetAsync(address, cancellationToken);
                var location = response.Headers.Location;
                if ((int)response.StatusCode is >= 300 and < 400 && location != null)
                {
                    var target = location.IsAbsoluteUri ? location : new Uri(address, location);
                    if (target.Scheme.Equals(callbackScheme, StringComparison.OrdinalIgnoreCase))
                        callback = target.OriginalString;
                    else
                        address = target;
                }
                else
                    failure = $"the page {address} answered {(int)response.StatusCode} {response.StatusCode} and no redirect to {callbackScheme}://";
            }
            failure ??= callback == null ? "too many redirects" : null;
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or UriFormatException)
        {
            failure = $"could not load {options.Url}: {e.Message}";
        }
        finally
        {
            Interlocked.Decrement(ref UiThread.Outside);
        }

        if (callback == null)
        {
            // On the phone the browser shows its error page and the user goes back to the app:
            // WebAuthenticator then cancels the sign-in.
            Console.WriteLine($"[browser] {failure}; the user goes back to the app");
            Returning?.Invoke();
            throw new TaskCanceledException($"Sign-in cancelled: the browser {failure}.");
        }

        Console.WriteLine($"[browser] redirected to {callback}");
        StartCallbackActivity(callback, callbackScheme);
        Returning?.Invoke();
        return new WebAuthenticatorResult(new Uri(callback));
    }

    /// <summary>
    /// A WebView shows an address: Navigating for it and for each redirect (the app may cancel),
    /// then Navigated with the last address; a WebView cannot load the app's own scheme or an
    /// unreachable server (Failure).
    /// </summary>
    public async void Load(Microsoft.Maui.IWebView view, string url)
    {
        // Unlike a real WebView, nothing is rendered and no scripts run; only redirect responses
        // are followed and reported.
        var result = WebNavigationResult.Success;
        Console.WriteLine($"[webview] loads {url}");
        Interlocked.Increment(ref UiThread.Outside);
        try
        {
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = true }) { Timeout = TimeSpan.FromSeconds(30) };
            for (int hop = 0; hop < 10; hop++)
            {
                if (view.Navigating(WebNavigationEvent.NewPage, url))
                    return;
                var address = new Uri(url);
                if (address.Scheme is not ("http" or "https"))
                {
                    result = WebNavigationResult.Failure;
                    break;
                }
                using var response = await http.GetAsync(address);
                if ((int)response.StatusCode is not (>= 300 and < 400) || response.Headers.Location is not { } location)
                    break;
                url = (location.IsAbsoluteUri ? location : new Uri(address, location)).OriginalString;
            }
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or UriFormatException)
        {
            result = WebNavigationResult.Failure;
        }
        finally
        {
            Interlocked.Decrement(ref UiThread.Outside);
        }
        Console.WriteLine($"[webview] {result}: {url}");
        view.Navigated(WebNavigationEvent.NewPage, url, result);
    }

    void StartCallbackActivity(string callback, string scheme)
    {
        var type = app.GetTypes().FirstOrDefault(t => typeof(WebAuthenticatorCallbackActivity).IsAssignableFrom(t) &&
            t.GetCustomAttributes<global::Android.App.IntentFilterAttribute>().Any(f => f.DataSchemes?.Contains(scheme, StringComparer.OrdinalIgnoreCase) == true));
        if (type == null)
        {
            Console.WriteLine($"[phone] no activity takes {scheme}://");
            return;
        }
        var activity = (global::Android.App.Activity)Activator.CreateInstance(type)!;
        activity.Intent = new global::Android.Content.Intent { Data = global::Android.Net.Uri.Parse(callback) };
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        type.GetMethod("OnCreate", flags, [typeof(global::Android.OS.Bundle)])!.Invoke(activity, BindingFlags.DoNotWrapExceptions, null, [null], null);
        type.GetMethod("OnResume", flags, Type.EmptyTypes)!.Invoke(activity, BindingFlags.DoNotWrapExceptions, null, null, null);
    }
}
