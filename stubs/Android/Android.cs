// Stand-in for the Android OS API that the app calls (Android.App, .Content, .OS, .Provider,
// .Hardware.Usb, Java.IO). It is no Android: the device folder of the host takes the place of the
// phone's storage, and UsbManager holds the USB devices that the host attaches (see SpecialKeyboard).
namespace Java.IO
{
    public class File
    {
        public File(string path) { AbsolutePath = path; }
        public string AbsolutePath { get; }
    }
}

namespace Android.OS
{
    public static class Environment
    {
        public const string DirectoryDocuments = "Documents";
    }
}

namespace Android.App
{
    using Android.Content;

    public static class Application
    {
        /// <summary>The host sets the device folder before the app starts.</summary>
        public static Context Context { get; } = new Context();
    }

    public enum PendingIntentFlags { None = 0 }

    public class PendingIntent
    {
        internal Intent Intent { get; private init; } = null!;
        internal Context? Context { get; private init; }

        /// <summary>
        /// This ignores requestCode and flags and makes a new object on each call, unlike Android,
        /// which uses them to match an existing pending intent and to set its mutability.
        /// </summary>
        public static PendingIntent GetBroadcast(Context? context, int requestCode, Intent intent, PendingIntentFlags flags)
            => new PendingIntent { Context = context, Intent = intent };
    }
}

namespace Android.Content
{
    using Android.Hardware.Usb;

    public class ContentResolver
    {
        internal ContentResolver(Context context) { Context = context; }
        internal Context Context { get; }
    }

    public class Context
    {
        public const string UsbService = "usb";

        /// <summary>The device folder: the phone's storage and its settings live here.</summary>
        public static string DeviceDir { get; set; } = Path.Combine(Path.GetTempPath(), "mujdruhyhlas-device");

        readonly List<(BroadcastReceiver receiver, IntentFilter filter)> receivers = new();
        readonly UsbManager usbManager;

        public Context()
        {
            ContentResolver = new ContentResolver(this);
            usbManager = new UsbManager(this);
        }

        public ContentResolver ContentResolver { get; }

        public Java.IO.File? GetExternalFilesDir(string? type)
        {
            var dir = Path.Combine(DeviceDir, "external", type ?? string.Empty);
            Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }

        /// <summary>
        /// Only the USB service name gives an object here; any other name gives null, unlike
        /// Android, which returns its other system services too.
        /// </summary>
        public object? GetSystemService(string name) => name == UsbService ? usbManager : null;

        public Intent? RegisterReceiver(BroadcastReceiver? receiver, IntentFilter? filter)
        {
            lock (receivers)
            {
                receivers.RemoveAll(r => r.receiver == receiver);
                receivers.Add((receiver!, filter!));
            }
            return null;
        }

        internal void SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> hit;
            lock (receivers)
                hit = receivers.Where(r => r.filter.Actions.Contains(intent.Action)).Select(r => r.receiver).ToList();
            foreach (var r in hit)
                r.OnReceive(this, intent);
        }
    }

    public class Intent
    {
        readonly Dictionary<string, object?> extras = new();

        public Intent(string? action) { Action = action; }
        public string? Action { get; }

        public Intent PutExtra(string name, object? value) { extras[name] = value; return this; }
        public object? GetParcelableExtra(string? name) => name != null && extras.TryGetValue(name, out var v) ? v : null;
        public bool GetBooleanExtra(string? name, bool defaultValue) => name != null && extras.TryGetValue(name, out var v) && v is bool b ? b : defaultValue;
    }

    public class IntentFilter
    {
        public IntentFilter(string action) { Actions.Add(action); }
        internal List<string> Actions { get; } = new();
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context? context, Intent? intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }
}

namespace Android.Provider
{
    using Android.Content;

    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>The device's id: 16 hex digits, made once and kept in the device folder.</summary>
            public static string? GetString(ContentResolver? resolver, string? name)
            {
                // Only the Android id is answered here; every other setting name gives null,
                // unlike Android, which reads any secure setting by its name.
                if (name != AndroidId) return null;
                var file = Path.Combine(Context.DeviceDir, "android_id");
                if (!File.Exists(file))
                {
                    Directory.CreateDirectory(Context.DeviceDir);
                    File.WriteAllText(file, Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(8)).ToLowerInvariant());
                }
                return File.ReadAllText(file).Trim();
            }
        }
    }
}
