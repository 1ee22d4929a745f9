// Stands in for Android's Content, OS, Net, Util, Text, Preferences and Provider namespaces, on the device runtime.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string InputMethodService = "input_method";

        public virtual Java.Lang.Object GetSystemService(string name) => name == NotificationService ? new Android.App.NotificationManager()
            : name == InputMethodService ? new Android.Views.InputMethods.InputMethodManager() : null;
        public virtual void StartActivity(Intent intent) => Device.Launch(intent);
        public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public string GetText(int resId) => AppRes.GetString(resId);
        public virtual Context ApplicationContext => Device.Application;
        public virtual ContentResolver ContentResolver => new Resolver();
        public virtual string PackageName => Device.App?.GetName().Name.ToLowerInvariant();
        public virtual Android.Content.PM.PackageManager PackageManager => new Android.Content.PM.Packages();
        public virtual void SendBroadcast(Intent intent) => Device.Record(Device.Intents, "broadcast " + intent);
        public virtual Android.Content.PM.Permission CheckCallingOrSelfPermission(string permission) => Android.Content.PM.Permission.Granted;

        sealed class Resolver : ContentResolver { }
    }

    public abstract class ContentResolver : Java.Lang.Object { }

    public class ContextWrapper : Context
    {
        internal Context Base;

        public ContextWrapper() { }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
        public const string ExtraStream = "android.intent.extra.STREAM";
        internal readonly Type Component;
        readonly string action;
        Android.Net.Uri data;
        string type;
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent(string action) { this.action = action; }
        public Intent(string action, Android.Net.Uri uri) { this.action = action; data = uri; }
        public Intent(Context packageContext, Type type) { Component = type; }

        public virtual Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public virtual Intent PutExtra(string name, int value) { extras[name] = value; return this; }
        public virtual Intent PutExtra(string name, Android.OS.IParcelable value) { extras[name] = value; return this; }
        public virtual string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v as string : null;
        public virtual int GetIntExtra(string name, int defaultValue) => extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;
        public virtual bool HasExtra(string name) => extras.ContainsKey(name);
        public virtual Intent SetData(Android.Net.Uri data) { this.data = data; return this; }
        public virtual Intent SetDataAndType(Android.Net.Uri data, string type) { this.data = data; this.type = type; return this; }
        public virtual Intent SetType(string type) { this.type = type; return this; }
        public virtual Intent SetFlags(ActivityFlags flags) => this;
        public virtual Intent AddFlags(ActivityFlags flags) => this;

        public override string ToString() => (Component?.Name ?? action?.Replace("android.intent.action.", "")) + (data == null ? "" : " " + data) + (type == null ? "" : " type=" + type)
            + string.Concat(extras.Select(e => " " + e.Key.Replace("android.intent.extra.", "") + "=" + e.Value));
    }

    [Flags]
    public enum ActivityFlags { ClearTop = 67108864 }

    public interface ISharedPreferences : IJavaObject
    {
        ISharedPreferencesEditor Edit();
        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor : IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
    }

    // One preferences store per device, kept in <device dir>/shared_prefs.json.
    internal sealed class Prefs : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
    {
        static string File => System.IO.Path.Combine(Device.Dir, "shared_prefs.json");
        readonly List<(string k, string v)> edits = new List<(string, string)>();

        static Dictionary<string, string> Load() => System.IO.File.Exists(File) ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();

        public ISharedPreferencesEditor Edit() => new Prefs();
        public string GetString(string key, string defValue) { lock (typeof(Prefs)) return Load().TryGetValue(key, out var v) ? v : defValue; }
        public ISharedPreferencesEditor PutString(string key, string value) { edits.Add((key, value)); return this; }
        public ISharedPreferencesEditor Remove(string key) { edits.Add((key, null)); return this; }

        public bool Commit()
        {
            lock (typeof(Prefs))
            {
                var d = Load();
                foreach (var (k, v) in edits) if (v == null) d.Remove(k); else d[k] = v;
                edits.Clear();
                System.IO.File.WriteAllText(File, System.Text.Json.JsonSerializer.Serialize(d));
                return true;
            }
        }
    }

    public class ClipData : Java.Lang.Object
    {
        public static ClipData NewPlainText(string label, string text) => new ClipData();
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }

        public int Which { get; }
    }

    public interface IDialogInterface : IJavaObject { }

    public enum DialogButtonType { Positive = -1, Negative = -2 }

    public class ActivityNotFoundException : Java.Lang.RuntimeException { }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Landscape = 0, Portrait = 1, SensorLandscape = 6 }

    public enum Permission { Granted = 0 }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }
    }

    [Flags]
    public enum PackageInfoFlags { }

    public abstract class PackageManager : Java.Lang.Object
    {
        public abstract PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags);
    }

    internal sealed class Packages : PackageManager
    {
        public override PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo { VersionName = Device.App?.GetName().Version?.ToString(2) ?? "1.0" };
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();

        public virtual Android.Util.DisplayMetrics DisplayMetrics => Android.Util.DisplayMetrics.Device();
        public virtual Android.Graphics.Color GetColor(int id) => new Android.Graphics.Color(id == Android.Resource.Color.White ? -1 : id == Android.Resource.Color.Black ? unchecked((int)0xFF000000) : AppRes.Color("@color/" + AppRes.Name("Color", id)));
        public virtual string GetText(int id) => AppRes.GetString(id);
        public virtual string[] GetStringArray(int id) => AppRes.GetArray(id);
        public virtual int[] GetIntArray(int id) => AppRes.GetArray(id).Select(AppRes.Color).ToArray();
    }
}

namespace Android.OS
{
    public interface IParcelable : IJavaObject { }

    public interface IBinder : IJavaObject { }

    public sealed class Bundle : Java.Lang.Object
    {
        public Bundle() { }
    }

    public class Build : Java.Lang.Object
    {
        public static string Manufacturer => "Stand-in";
        public static string Model => "Tablet";
        public static string Serial => "0123456789";

        public class VERSION
        {
            public static string Release => "7.0";
            public static BuildVersionCodes SdkInt => BuildVersionCodes.N;
        }
    }

    public enum BuildVersionCodes { Lollipop = 21, LollipopMr1 = 22, M = 23, N = 24 }

    // External storage is the folder <device dir>/sdcard.
    public class Environment : Java.Lang.Object
    {
        public static string DirectoryDownloads => "Download";
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Device.Dir, "sdcard")).FullName);
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(ExternalStorageDirectory.ToString(), type)).FullName);
    }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        public static Uri Parse(string uriString) => new U(uriString);
        public static Uri FromFile(Java.IO.File file) => new U("file://" + file.AbsolutePath);

        sealed class U : Uri
        {
            readonly string s;

            public U(string s) { this.s = s; }

            public override string ToString() => s;
        }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public static ConnectivityManager FromContext(Android.Content.Context context) => new ConnectivityManager();
        public virtual NetworkInfo[] GetAllNetworkInfo() => new[] { new NetworkInfo() };
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public virtual bool IsConnected => !Device.Offline;
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }

    public class DisplayMetrics : Java.Lang.Object
    {
        public DisplayMetrics() { }

        internal static DisplayMetrics Device() => new DisplayMetrics { Density = Runtime.Device.Density, WidthPixels = Runtime.Device.ScreenWidth, HeightPixels = Runtime.Device.ScreenHeight, Xdpi = Runtime.Device.Dpi, Ydpi = Runtime.Device.Dpi };

        public float Density { get; set; }
        public int HeightPixels { get; set; }
        public int WidthPixels { get; set; }
        public float Xdpi { get; set; }
        public float Ydpi { get; set; }
    }

    public interface IAttributeSet : IJavaObject { }
}

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text) { Text = text; }

        public string Text { get; }
    }
}

namespace Android.Text.Format
{
    public class DateFormat : Java.Lang.Object
    {
        // The app's patterns (yyyy-MM-dd_hh:mm:ss) read the same in .NET.
        public static string Format(string inFormat, Java.Util.Date inDate) => inDate.Time.ToString(inFormat, System.Globalization.CultureInfo.InvariantCulture);
    }
}

namespace Android.Provider
{
    public sealed class Settings : Java.Lang.Object
    {
        public class Secure : NameValueTable
        {
            public static string GetString(Android.Content.ContentResolver resolver, string name) => null;
        }
    }

    public class NameValueTable : Java.Lang.Object { }
}

namespace Android.Preferences
{
    public class PreferenceManager : Java.Lang.Object
    {
        public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context) => new Android.Content.Prefs();
    }
}

namespace Android.Gms.Common
{
    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance => new GoogleApiAvailability();
        public virtual int IsGooglePlayServicesAvailable(Android.Content.Context context) => ConnectionResult.Success;
    }

    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
    }
}
