/*
 * Stand-in for Xamarin.Android's core types that the app calls: Bundle, Log, DisplayMetrics, Uri,
 * Context, Intent, Resources, AssetManager and the manifest's enums. Resources reads the app's
 * Resources/values/Strings.xml and AssetManager its Assets/ folder, both beside the build output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Linq;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0 }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);

        static int Write(string level, string tag, string msg)
        {
            // Writes to standard error here rather than the Android log, and returns 0 where
            // Android returns the number of bytes written.
            Console.Error.WriteLine(level + "/" + tag + ": " + msg);
            return 0;
        }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Fixed at 1080 by 1920 here; Android reports the real screen size.
        /// </summary>
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string address;

        Uri(string address) { this.address = address; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.Path);

        public override string ToString() => address;
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }

        public string Path { get; }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Portrait = 1 }

    public enum UiOptions { SplitActionBarWhenNarrow = 1 }
}

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName) => File.OpenRead(System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
    }

    public class Resources : Java.Lang.Object
    {
        static Dictionary<string, string> strings;

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public string GetString(int id)
        {
            strings ??= XDocument.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "values", "Strings.xml"))
                .Root.Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => Unquote(e.Value));
            return strings[Android.Host.Device.ResourceName("String", id)];
        }

        // As aapt reads a string resource: outer quotes keep spaces, \' is an apostrophe.
        static string Unquote(string value) =>
            (value.Length > 1 && value[0] == '"' && value[^1] == '"' ? value[1..^1] : value).Replace("\\'", "'");

        public string GetText(string value) =>
            value != null && value.StartsWith("@string/") ? GetString(Android.Host.Device.ResourceId("String", value.Substring(8))) : value;
    }
}

namespace Android.Content
{
    using Android.Content.Res;

    public abstract class Context : Java.Lang.Object
    {
        public virtual Resources Resources { get; } = new Resources();

        public AssetManager Assets { get; } = new AssetManager();

        public string GetString(int resId) => Resources.GetString(resId);

        public virtual void StartActivity(Intent intent) => Android.Host.Device.StartActivity(intent);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public Intent(string action) { Action = action; }

        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        /// <summary>
        /// The context is ignored here; Android uses its package, together with the class, to name
        /// the component.
        /// </summary>
        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string Type { get; set; }

        public Type Component { get; }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => extras.TryGetValue(name, out var value) ? value : null;

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }
    }
}
