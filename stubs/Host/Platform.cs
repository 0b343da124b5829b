// Stand-in for the device's platform part that MAUI needs on a phone and does not have on plain
// net10.0: the UI thread and its dispatcher, preferences, files, text to speech, browser, clipboard,
// launcher, device info and display. What the app hands to them is printed (SPEAK:, BROWSER:, ...).
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Media;

namespace Host;

/// <summary>The one UI thread: a queue of work run in order, with a synchronization context.</summary>
public class UiThread : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> queue = new();
    readonly Thread thread;
    int busy;

    public UiThread()
    {
        thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
        thread.Start();
    }

    void Loop()
    {
        SetSynchronizationContext(this);
        foreach (var work in queue.GetConsumingEnumerable())
        {
            try { work(); }
            catch (Exception ex) { Console.WriteLine("ERROR: " + ex); }
            finally { Interlocked.Decrement(ref busy); }
        }
    }

    public bool IsUiThread => Thread.CurrentThread == thread;

    public void Post(Action work)
    {
        Interlocked.Increment(ref busy);
        queue.Add(work);
    }

    /// <summary>Waits until the UI thread has had nothing to do for a while.</summary>
    public void WaitIdle(int quietMs = 150, int maxMs = 10000)
    {
        var start = Environment.TickCount64;
        var quietSince = Environment.TickCount64;
        while (Environment.TickCount64 - start < maxMs)
        {
            if (Volatile.Read(ref busy) > 0) quietSince = Environment.TickCount64;
            else if (Environment.TickCount64 - quietSince >= quietMs) return;
            Thread.Sleep(10);
        }
    }

    public override void Post(SendOrPostCallback d, object? state) => Post(() => d(state));
    public override void Send(SendOrPostCallback d, object? state)
    {
        if (IsUiThread) d(state);
        else { using var done = new ManualResetEventSlim(); Post(() => { try { d(state); } finally { done.Set(); } }); done.Wait(); }
    }

    public bool IsDispatchRequired => !IsUiThread;
    public bool Dispatch(Action action) { Post(action); return true; }
    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Interlocked.Increment(ref busy);
        // The delay counts as pending work, so WaitIdle keeps waiting until the delayed action is
        // posted.
        Task.Delay(delay).ContinueWith(_ => { Post(action); Interlocked.Decrement(ref busy); });
        return true;
    }
    public IDispatcherTimer CreateTimer() => new UiTimer(this);
    public IDispatcher? GetForCurrentThread() => this;

    class UiTimer : IDispatcherTimer
    {
        readonly UiThread ui;
        Timer? timer;
        public UiTimer(UiThread ui) { this.ui = ui; }
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler? Tick;
        public void Start()
        {
            Stop();
            timer = new Timer(_ => ui.Post(() =>
            {
                if (timer == null) return;
                // Each next tick takes the Interval as it is now, as a platform's dispatcher timer does.
                if (IsRepeating) timer.Change(Period, Timeout.InfiniteTimeSpan); else Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Period, Timeout.InfiniteTimeSpan);
        }
        /// <summary>
        /// An Interval of zero or less ticks after one millisecond.
        /// </summary>
        TimeSpan Period => Interval > TimeSpan.Zero ? Interval : TimeSpan.FromMilliseconds(1);
        public void Stop() { timer?.Dispose(); timer = null; }
    }
}

/// <summary>Preferences kept in a JSON file in the device folder.</summary>
class FilePreferences : IPreferences
{
    readonly string file;
    readonly Dictionary<string, string> values;
    public FilePreferences(string file)
    {
        this.file = file;
        values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))! : new();
    }
    void Save() => File.WriteAllText(file, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
    /// <summary>
    /// Every sharedName is ignored, so all keys share one store in one file, unlike MAUI
    /// Preferences, where each sharedName names a store of its own.
    /// </summary>
    public bool ContainsKey(string key, string? sharedName = null) { lock (values) return values.ContainsKey(key); }
    public void Remove(string key, string? sharedName = null) { lock (values) { values.Remove(key); Save(); } }
    public void Clear(string? sharedName = null) { lock (values) { values.Clear(); Save(); } }
    public void Set<T>(string key, T value, string? sharedName = null)
    {
        lock (values)
        {
            if (value == null) values.Remove(key);
            else values[key] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)!;
            Save();
        }
    }
    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        lock (values)
        {
            if (!values.TryGetValue(key, out var s)) return defaultValue;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            // Values are kept as invariant-culture strings and turned back with
            // Convert.ChangeType, so a value reads back only as a type that Convert can parse from
            // that string.
            return (T)Convert.ChangeType(s, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}

/// <summary>The app's data folder in the device folder; the bundled files are those built beside the app.</summary>
class DeviceFileSystem : IFileSystem
{
    readonly string packageDir = Path.Combine(AppContext.BaseDirectory, "Raw");
    public DeviceFileSystem(string deviceDir)
    {
        AppDataDirectory = Directory.CreateDirectory(Path.Combine(deviceDir, "appdata")).FullName;
        CacheDirectory = Directory.CreateDirectory(Path.Combine(deviceDir, "cache")).FullName;
    }
    public string CacheDirectory { get; }
    public string AppDataDirectory { get; }
    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(packageDir, filename)));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(packageDir, filename)));
}

/// <summary>Speaks by printing: a Czech voice, about 30 ms a character, until cancelled.</summary>
class PrintedSpeech : ITextToSpeech
{
    static readonly Locale czech = (Locale)typeof(Locale).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance)[0]
        .Invoke(new object[] { "cs", "CZ", "Čeština", "cs-CZ" });
    /// <summary>
    /// Only one Czech locale is offered, whatever voices the system has.
    /// </summary>
    public Task<IEnumerable<Locale>> GetLocalesAsync() => Task.FromResult<IEnumerable<Locale>>(new[] { czech });
    /// <summary>
    /// The options are ignored, so locale, pitch and volume change nothing, unlike a platform voice
    /// that applies them.
    /// </summary>
    public async Task SpeakAsync(string text, SpeechOptions? options = null, CancellationToken cancelToken = default)
    {
        Console.WriteLine("SPEAK: " + text);
        try { await Task.Delay(text.Length * 30, cancelToken); }
        catch (TaskCanceledException) { Console.WriteLine("SPEAK-STOP"); throw; }
    }
}

class PrintedBrowser : IBrowser, ILauncher
{
    /// <summary>
    /// Nothing is opened: the address is printed and success is reported every time.
    /// </summary>
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) { Console.WriteLine("BROWSER: " + uri); return Task.FromResult(true); }
    /// <summary>
    /// Every URI counts as openable, while a platform launcher answers only for URIs some app can
    /// handle.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> OpenAsync(Uri uri) { Console.WriteLine("BROWSER: " + uri); return Task.FromResult(true); }
    public Task<bool> OpenAsync(OpenFileRequest request) { Console.WriteLine("OPEN: " + request.File?.FullPath); return Task.FromResult(true); }
    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
}

class PrintedClipboard : IClipboard
{
    /// <summary>
    /// The text lives in this process only, not on a clipboard shared with other apps.
    /// </summary>
    string? text;
    public bool HasText => text != null;
    public event EventHandler<EventArgs>? ClipboardContentChanged;
    public Task SetTextAsync(string? text) { this.text = text; Console.WriteLine("CLIPBOARD: " + text); ClipboardContentChanged?.Invoke(this, EventArgs.Empty); return Task.CompletedTask; }
    public Task<string?> GetTextAsync() => Task.FromResult(text);
}

class AndroidDevice : IDeviceInfo, IDeviceDisplay
{
    public string Model => "Host";
    public string Manufacturer => "Host";
    public string Name => "Host";
    public string VersionString => "14";
    public Version Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Tablet;
    public DeviceType DeviceType => DeviceType.Virtual;
    public bool KeepScreenOn { get; set; }
    /// <summary>
    /// The display is fixed at 1280 x 800 landscape, and MainDisplayInfoChanged is never raised.
    /// </summary>
    public DisplayInfo MainDisplayInfo => new(1280, 800, 1, DisplayOrientation.Landscape, DisplayRotation.Rotation0);
    public event EventHandler<DisplayInfoChangedEventArgs>? MainDisplayInfoChanged;
}

static class PlatformSetup
{
    /// <summary>
    /// As a Harmony prefix, returning false skips the library method; the sizes are read as
    /// big-endian integers at offsets 16 and 20, where the PNG standard puts the IHDR width and
    /// height.
    /// </summary>
    static bool PngSize(Microsoft.Maui.Graphics.Platform.PlatformImage __instance, ref int width, ref int height)
    {
        var b = __instance.Bytes;
        width = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
        height = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
        return false;
    }


    public static void Install(string deviceDir, UiThread ui)
    {
        DispatcherProvider.SetCurrent(ui);
        DependencyService.RegisterSingleton<IFontNamedSizeService>(new FontNamedSizes());
        typeof(Preferences).GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, new object[] { new FilePreferences(Path.Combine(deviceDir, "preferences.json")) });
        typeof(FileSystem).GetMethod("SetCurrent", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, new object[] { new DeviceFileSystem(deviceDir) });
        typeof(Microsoft.Maui.Media.TextToSpeech).GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, new object[] { new PrintedSpeech() });
        var browser = new PrintedBrowser();
        typeof(Browser).GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, new object[] { browser });
        typeof(Launcher).GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, new object[] { browser });
        typeof(Clipboard).GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, new object[] { new PrintedClipboard() });
        var device = new AndroidDevice();
        typeof(DeviceInfo).GetMethod("SetCurrent", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, new object[] { device });
        typeof(DeviceDisplay).GetMethod("SetCurrent", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, new object[] { device });
        // The platform decodes pictures: on plain net10.0 PlatformImage reads a PNG's size from the
        // wrong bytes, so the device reads it from the PNG header as a platform decoder does.
        new HarmonyLib.Harmony("host").Patch(typeof(Microsoft.Maui.Graphics.Platform.PlatformImage).GetMethod("GetPngDimension", BindingFlags.Instance | BindingFlags.NonPublic),
            prefix: new HarmonyLib.HarmonyMethod(typeof(PlatformSetup).GetMethod(nameof(PngSize), BindingFlags.Static | BindingFlags.NonPublic)));
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)!
            .Invoke(null, new object[] { (Func<bool>)(() => ui.IsUiThread), (Action<Action>)ui.Post });
    }
}

/// <summary>The platform's named font sizes.</summary>
class FontNamedSizes : IFontNamedSizeService
{
    /// <summary>
    /// The target type and useOldSizes are ignored: each named size maps to one fixed value, and
    /// any other size gives 14.
    /// </summary>
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Medium => 16, NamedSize.Large => 20,
        NamedSize.Body => 14, NamedSize.Header => 24, NamedSize.Title => 28, NamedSize.Subtitle => 18, NamedSize.Caption => 12,
        _ => 14,
    };
}
