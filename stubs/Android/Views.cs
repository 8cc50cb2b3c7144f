/*
 * Stand-in for Xamarin.Android's Android.App and Android.Views: the activity and its lifecycle
 * (driven by the device in Host.cs on its main thread), the application, the action bar, views
 * and the layout inflater, which builds views from the app's Resources/layout/*.xml. No drawing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Host;
using Android.OS;
using Android.Views;

namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            public const int Home = 16908332;
        }
    }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Gone = 8 }

    public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    public interface ISurfaceHolder { }

    public class Display : Java.Lang.Object
    {
        /// <summary>
        /// Always the natural orientation, unlike Android, which reports the display's current
        /// rotation.
        /// </summary>
        public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;

        /// <summary>
        /// Fills only the width and height, copied from a fresh DisplayMetrics. Android also fills
        /// the density and dpi fields, which here stay as the caller left them.
        /// </summary>
        public void GetMetrics(Android.Util.DisplayMetrics outMetrics)
        {
            var screen = new Android.Util.DisplayMetrics();
            outMetrics.WidthPixels = screen.WidthPixels;
            outMetrics.HeightPixels = screen.HeightPixels;
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) { }

        public event EventHandler Click;

        public int Id { get; set; } = -1;

        public ViewStates Visibility { get; set; }

        public Java.Lang.Object Tag { get; set; }

        /// <summary>
        /// Never set, so always 0 here. On Android it is the width from the last layout.
        /// </summary>
        public int Width { get; }

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public bool Post(Action action)
        {
            Device.Post(action);
            return true;
        }

        public void SetPadding(int left, int top, int right, int bottom) { }

        public void StartAnimation(Android.Views.Animations.Animation animation) { }

        public View FindViewById(int id) => Device.Walk(this).FirstOrDefault(v => v.Id == id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        internal virtual IEnumerable<View> Children => Enumerable.Empty<View>();

        // What the view shows on the screen printer; null for a plain container.
        internal virtual string Shows => null;

        // The text a list row shows: the texts and images under it.
        internal IEnumerable<string> Content() =>
            Device.Walk(this).Where(v => v.Visibility != ViewStates.Gone && !(v is Android.Widget.AdapterView)).Select(v => v.Shows).Where(s => !string.IsNullOrEmpty(s));
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public void AddView(View child) => children.Add(child);

        internal override IEnumerable<View> Children => children;
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;

        public LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        /// <summary>
        /// Returns the inflated view even when a root is given. Android's Inflate returns the root
        /// in that case.
        /// </summary>
        public View Inflate(int resource, ViewGroup root)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", "layout", Device.ResourceName("Layout", resource) + ".xml");
            var view = Build(XDocument.Load(file).Root);
            root?.AddView(view);
            return view;
        }

        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        View Build(XElement element)
        {
            var view = (View)Activator.CreateInstance(Device.ViewType(element.Name.LocalName), context);
            var id = (string)element.Attribute(android + "id");
            if (id != null)
                view.Id = Device.ResourceId("Id", id.Substring(id.IndexOf('/') + 1));
            // Only "gone" is read. An "invisible" value, which Android honours, leaves the view
            // visible.
            if ((string)element.Attribute(android + "visibility") == "gone")
                view.Visibility = ViewStates.Gone;
            if (view is Android.Widget.TextView text)
            {
                text.Text = context.Resources.GetText((string)element.Attribute(android + "text")) ?? string.Empty;
                text.Hint = context.Resources.GetText((string)element.Attribute(android + "hint"));
            }
            var src = (string)element.Attribute(android + "src");
            if (view is Android.Widget.ImageView image && src != null)
                image.Source = src;
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Build(child));
            return view;
        }
    }
}

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object { }

    public static class AnimationUtils
    {
        public static Animation LoadAnimation(Context context, int id)
        {
            var name = Device.ResourceName("Drawable", id);
            if (!File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", "drawable", name + ".xml")))
                throw new FileNotFoundException("No animation resource " + name);
            return new Animation();
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public string Theme { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Content.PM.UiOptions UiOptions { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
    }

    public class Application : Context
    {
        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        public static Context Context { get; internal set; }

        public virtual void OnCreate() { }
    }

    public class ActionBar : Java.Lang.Object
    {
        readonly Context context;

        internal ActionBar(Context context) { this.context = context; }

        public string Title { get; set; }

        public View CustomView { get; private set; }

        internal bool ShowCustom { get; private set; }

        internal bool HomeAsUp { get; private set; }

        public bool IsShowing { get; private set; } = true;

        public void Hide() => IsShowing = false;

        public void SetCustomView(int resId) => CustomView = new LayoutInflater(context).Inflate(resId, null);

        public void SetDisplayShowCustomEnabled(bool showCustom) => ShowCustom = showCustom;

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => HomeAsUp = showHomeAsUp;

        /// <summary>
        /// Ignored: no icon is kept, while Android shows it in the action bar.
        /// </summary>
        public void SetIcon(Android.Graphics.Drawables.Drawable icon) { }
    }

    public class Activity : Context, IWindowManager
    {
        public Activity()
        {
            ActionBar = new ActionBar(this);
            LayoutInflater = new LayoutInflater(this);
        }

        public Intent Intent { get; set; }

        public ActionBar ActionBar { get; }

        public LayoutInflater LayoutInflater { get; }

        public IWindowManager WindowManager => this;

        Display IWindowManager.DefaultDisplay { get; } = new Display();

        public string Title { get; set; }

        public bool IsFinishing { get; internal set; }

        internal View ContentView { get; private set; }

        public void SetContentView(int layoutResID) => ContentView = LayoutInflater.Inflate(layoutResID, null);

        public View FindViewById(int id) => ContentView?.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public void Finish() => Device.Finish(this);

        public virtual void OnBackPressed() => Finish();

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnLowMemory() { }

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnStart() { }

        protected virtual void OnPostCreate(Bundle savedInstanceState) { }

        protected virtual void OnResume() { }

        protected virtual void OnPause() { }

        protected virtual void OnStop() { }

        protected virtual void OnDestroy() { }

        /// <summary>
        /// Always passes a null bundle, so no saved state is restored, as on a first Android
        /// launch.
        /// </summary>
        internal void PerformCreate()
        {
            OnCreate(null);
            OnStart();
            OnPostCreate(null);
        }

        internal void PerformResume() => OnResume();

        internal void PerformPause() => OnPause();

        /// <summary>
        /// Goes straight to OnStart. Android calls OnRestart first, a step this Activity does not
        /// have.
        /// </summary>
        internal void PerformRestart() => OnStart();

        internal void PerformStop() => OnStop();

        internal void PerformDestroy() => OnDestroy();
    }
}
