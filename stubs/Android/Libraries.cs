/*
 * Stand-ins for Android-only libraries that no registry serves for this framework:
 * Cheeseknife (view injection, in the app's helper namespace, the only one its callers import),
 * AndroidHUD (the progress HUD, shown by the device until dismissed), Square.Picasso (the image
 * view then shows the address or drawable that was loaded) and Wikitude's ArchitectView, an AR
 * renderer: a plain stand-in that records what it was started with and which world it loaded.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Host;
using Android.Views;
using Android.Widget;

namespace BELRAVIO.Droid.Helpers
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class InjectView : Attribute
    {
        public InjectView(int value) { Value = value; }
        public int Value { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class InjectOnClick : Attribute
    {
        public InjectOnClick(int value) { Value = value; }
        public int Value { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class InjectOnItemClick : InjectOnClick
    {
        public InjectOnItemClick(int value) : base(value) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class InjectOnItemSelected : InjectOnClick
    {
        public InjectOnItemSelected(int value) : base(value) { }
    }

    public static class Cheeseknife
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static void Inject(Activity parent)
        {
            foreach (var field in parent.GetType().GetFields(Members))
                if (field.GetCustomAttribute<InjectView>() is InjectView inject)
                    field.SetValue(parent, parent.FindViewById(inject.Value));
            foreach (var method in parent.GetType().GetMethods(Members))
            {
                var inject = method.GetCustomAttribute<InjectOnClick>();
                if (inject == null)
                    continue;
                var view = parent.FindViewById(inject.Value);
                if (inject is InjectOnItemClick)
                    ((AdapterView)view).ItemClick += (s, e) => method.Invoke(parent, new[] { s, e });
                else if (inject is InjectOnItemSelected)
                    ((AdapterView)view).ItemSelected += (s, e) => method.Invoke(parent, new[] { s, e });
                else
                    view.Click += (s, e) => method.Invoke(parent, new[] { s, e });
            }
        }

        public static void Reset(Activity parent)
        {
            foreach (var field in parent.GetType().GetFields(Members).Where(f => f.GetCustomAttribute<InjectView>() != null))
                field.SetValue(parent, null);
        }
    }
}

namespace AndroidHUD
{
    public enum MaskType { Clear = 2, Black = 3 }

    public class AndHUD
    {
        public static AndHUD Shared { get; } = new AndHUD();

        /// <summary>
        /// Only the status reaches the device. Progress, mask, timeout and both callbacks are
        /// ignored, so unlike AndHUD a timeout never dismisses the HUD; only Dismiss does.
        /// </summary>
        public void Show(Context context, string status = null, int progress = -1, MaskType maskType = MaskType.Black, TimeSpan? timeout = null, Action clickCallback = null, bool centered = true, Action cancelCallback = null) =>
            Device.ShowHud(status);

        public void Dismiss(Context context = null) => Device.DismissHud();
    }
}

namespace Square.Picasso
{
    public class Picasso : Java.Lang.Object
    {
        static readonly Picasso instance = new Picasso();

        public static Picasso Get() => instance;

        public RequestCreator Load(string path) => new RequestCreator(path);

        public RequestCreator Load(int resourceId) => new RequestCreator("@drawable/" + Device.ResourceName("Drawable", resourceId));
    }

    public class RequestCreator : Java.Lang.Object
    {
        readonly string source;
        string placeholder;

        internal RequestCreator(string source) { this.source = source; }

        public RequestCreator Placeholder(int placeholderResId)
        {
            placeholder = "@drawable/" + Device.ResourceName("Drawable", placeholderResId);
            return this;
        }

        public void Into(ImageView target)
        {
            // The source is set at once, with no loading. An empty path gives the placeholder
            // here, where Picasso's Load throws on an empty path.
            target.Source = string.IsNullOrEmpty(source) ? placeholder : source;
        }
    }
}

namespace Wikitude.Architect
{
    public class StartupConfiguration : Java.Lang.Object
    {
        /// <summary>
        /// This stub neither keeps nor checks the key; only the features are stored.
        /// </summary>
        public StartupConfiguration(string key, int features) { Features = features; }

        internal int Features { get; }
    }

    public class ArchitectView : ViewGroup
    {
        public const int FeatureGeo = 1;
        public const int FeatureImageTracking = 2;

        StartupConfiguration configuration;
        string world;
        string state = "created";

        public ArchitectView(Context context) : base(context) { }

        public static int getSupportedFeaturesForDevice(Context context) =>
            Android.Hardware.Camera.NumberOfCameras > 0 ? FeatureGeo | FeatureImageTracking : 0;

        public void OnCreate(StartupConfiguration config)
        {
            configuration = config;
            state = "started";
        }

        public void OnPostCreate() { }

        public void OnResume() => state = "resumed";

        public void OnPause() => state = "paused";

        public void OnDestroy() => state = "destroyed";

        public void OnLowMemory() { }

        public void Load(string url)
        {
            if (!File.Exists(Path.Combine(AppContext.BaseDirectory, "Assets", url)))
                throw new FileNotFoundException("No AR world in the assets", url);
            world = url;
        }

        internal override string Shows => configuration == null ? null : "AR " + state + ", features " + configuration.Features + ", world " + (world ?? "(none)");
    }
}
