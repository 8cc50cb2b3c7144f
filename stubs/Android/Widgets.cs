/*
 * Stand-in for Xamarin.Android's widgets, adapters, web view, toast and graphics that the app
 * calls. List views ask their adapter for each row when the screen is printed, so they follow
 * the data as a phone's lists do. No drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Host;
using Android.Views;

namespace Android.Graphics
{
    public struct Color
    {
        /// <summary>
        /// The struct holds no channels, so every Color, Transparent included, is the same value.
        /// </summary>
        public static Color Transparent => new Color();
    }

    public class SurfaceTexture : Java.Lang.Object { }

    public enum ImageFormatType { Nv21 = 17 }

    public static class ImageFormat
    {
        public static int GetBitsPerPixel(ImageFormatType format) => format == ImageFormatType.Nv21 ? 12 : -1;
    }

    public class Bitmap : Java.Lang.Object
    {
        public enum Config { Argb8888 }

        internal int[] Pixels { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public bool IsRecycled => Pixels == null;

        /// <summary>
        /// Android throws when width or height is not positive or the array holds fewer than width
        /// × height colors. Here extra colors are dropped, a short array gives fewer pixels, and
        /// the config is ignored.
        /// </summary>
        public static Bitmap CreateBitmap(int[] colors, int width, int height, Config config) =>
            new Bitmap { Pixels = colors.Take(width * height).ToArray(), Width = width, Height = height };

        public void Recycle() => Pixels = null;
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { }
    }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        internal bool SupportZoom { get; private set; }

        public void SetSupportZoom(bool support) => SupportZoom = support;
    }

    public class WebView : ViewGroup
    {
        public WebView(Context context) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        /// <summary>
        /// Only records the address. Nothing is fetched or shown but the address itself.
        /// </summary>
        public void LoadUrl(string url) => Url = url;

        internal override string Shows => "web " + Url + (Settings.SupportZoom && Settings.BuiltInZoomControls ? " (zoom)" : "");
    }
}

namespace Android.Widget
{
    using Android.Graphics;
    using Android.Graphics.Drawables;

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        string text;

        public static Toast MakeText(Context context, int resId, ToastLength duration) => MakeText(context, context.GetString(resId), duration);

        /// <summary>
        /// The duration is ignored. Show hands the text to the device console at once.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };

        public void Show() => Device.ShowToast(text);
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }

        public string Text { get; set; } = string.Empty;

        public string Hint { get; set; }

        internal override string Shows => Text.Length == 0 && Hint != null ? "(" + Hint + ")" : Text;
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        internal string Source { get; set; }

        public void SetImageResource(int resId) => Source = "@drawable/" + Device.ResourceName("Drawable", resId);

        internal override string Shows => Source == null ? null : "image " + Source;
    }

    public class TextureView : View
    {
        public TextureView(Context context) : base(context) { }

        public event EventHandler<SurfaceTextureAvailableEventArgs> SurfaceTextureAvailable;

        public event EventHandler<SurfaceTextureDestroyedEventArgs> SurfaceTextureDestroyed;

        internal SurfaceTexture Surface { get; private set; }

        internal void Attach()
        {
            Surface = new SurfaceTexture();
            SurfaceTextureAvailable?.Invoke(this, new SurfaceTextureAvailableEventArgs(Surface));
        }

        internal void Detach()
        {
            Surface = null;
            SurfaceTextureDestroyed?.Invoke(this, new SurfaceTextureDestroyedEventArgs());
        }

        internal override string Shows => Surface == null ? null : "camera preview";

        public class SurfaceTextureAvailableEventArgs : EventArgs
        {
            public SurfaceTextureAvailableEventArgs(SurfaceTexture surface) { Surface = surface; }

            public SurfaceTexture Surface { get; }
        }

        public class SurfaceTextureDestroyedEventArgs : EventArgs
        {
            public bool Handled { get; set; }
        }
    }

    public interface IAdapter
    {
        int Count { get; }
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter { }

    public interface ISpinnerAdapter : IAdapter { }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        public abstract int Count { get; }
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        /// <summary>
        /// Does nothing here, unlike Android, which tells attached views to redraw. Lists reread
        /// the adapter each time the screen is printed.
        /// </summary>
        public virtual void NotifyDataSetChanged() { }
    }

    public abstract class BaseAdapter<T> : BaseAdapter { }

    public class ArrayAdapter<T> : BaseAdapter
    {
        readonly Context context;
        readonly int resource;
        readonly List<T> objects;

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
        {
            this.context = context;
            resource = textViewResourceId;
            this.objects = new List<T>(objects);
        }

        public override int Count => objects.Count;

        /// <summary>
        /// Ignored: spinners here print their rows with the main resource only.
        /// </summary>
        public void SetDropDownViewResource(int resource) { }

        public void Clear() => objects.Clear();

        public void AddAll(ICollection<T> collection) => objects.AddRange(collection);

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = (TextView)(convertView ?? new LayoutInflater(context).Inflate(resource, null));
            view.Text = objects[position]?.ToString();
            return view;
        }
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object
    {
        public abstract int GroupCount { get; }
        public abstract bool HasStableIds { get; }
        public abstract int GetChildrenCount(int groupPosition);
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        internal abstract IAdapter RawAdapter { get; }

        internal readonly List<View> Headers = new List<View>();

        internal View Row(int position) =>
            position < Headers.Count ? Headers[position] : RawAdapter.GetView(position - Headers.Count, null, this);

        internal int RowCount => Headers.Count + (RawAdapter?.Count ?? 0);

        internal override IEnumerable<View> Children => Headers;

        internal void PerformItemClick(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));

        internal void PerformLongClick(int position) => ItemLongClick?.Invoke(this, new ItemLongClickEventArgs(position));

        internal void RaiseSelected(int position) => ItemSelected?.Invoke(this, new ItemSelectedEventArgs(position));

        internal override string Shows => string.Concat(Enumerable.Range(0, RowCount).Select(i => "\n  [" + i + "] " + string.Join(" | ", Row(i).Content())));

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position) { Position = position; }

            public int Position { get; }
        }

        public class ItemLongClickEventArgs : ItemClickEventArgs
        {
            public ItemLongClickEventArgs(int position) : base(position) { }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(int position) : base(position) { }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }

        public IListAdapter Adapter { get; set; }

        internal override IAdapter RawAdapter => Adapter;

        public void AddHeaderView(View v) => Headers.Add(v);
    }

    public class Spinner : AdapterView
    {
        ISpinnerAdapter adapter;

        public Spinner(Context context) : base(context) { }

        public int SelectedItemPosition { get; private set; } = -1;

        public ISpinnerAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                // As on a phone, the first layout selects the first entry.
                Post(() => SetSelection(0));
            }
        }

        internal override IAdapter RawAdapter => adapter;

        public void SetSelection(int position)
        {
            if (position >= adapter.Count || position == SelectedItemPosition)
                return;
            SelectedItemPosition = position;
            RaiseSelected(position);
        }

        internal override string Shows =>
            string.Join(" | ", Enumerable.Range(0, RowCount).Select(i => (i == SelectedItemPosition ? "> " : "") + string.Join(" ", Row(i).Content())));
    }

    public class ExpandableListView : ListView
    {
        BaseExpandableListAdapter adapter;
        readonly HashSet<int> expanded = new HashSet<int>();

        public ExpandableListView(Context context) : base(context) { }

        public event EventHandler<GroupClickEventArgs> GroupClick;

        public event EventHandler<ChildClickEventArgs> ChildClick;

        /// <summary>
        /// Only this field is set and the ListView's Adapter stays as it was, so base.Shows lists
        /// headers and any adapter set there. Android's SetAdapter also wraps the adapter into the
        /// list's own.
        /// </summary>
        public void SetAdapter(BaseExpandableListAdapter adapter) => this.adapter = adapter;

        /// <summary>
        /// Ignored, as nothing is drawn.
        /// </summary>
        public void SetGroupIndicator(Drawable groupIndicator) { }

        internal void PerformGroupClick(int groupPosition)
        {
            var args = new GroupClickEventArgs(groupPosition);
            GroupClick?.Invoke(this, args);
            if (GroupClick == null || !args.Handled)
            {
                if (!expanded.Remove(groupPosition))
                    expanded.Add(groupPosition);
            }
        }

        internal void PerformChildClick(int groupPosition, int childPosition) =>
            ChildClick?.Invoke(this, new ChildClickEventArgs(groupPosition, childPosition));

        internal override string Shows
        {
            get
            {
                var lines = base.Shows;
                for (var g = 0; g < (adapter?.GroupCount ?? 0); g++)
                {
                    var open = expanded.Contains(g);
                    lines += "\n  group " + g + (open ? " - " : " + ") + string.Join(" | ", adapter.GetGroupView(g, open, null, this).Content());
                    for (var c = 0; open && c < adapter.GetChildrenCount(g); c++)
                        lines += "\n    child " + g + "." + c + " " + string.Join(" | ", adapter.GetChildView(g, c, c == adapter.GetChildrenCount(g) - 1, null, this).Content());
                }
                return lines;
            }
        }

        public class GroupClickEventArgs : EventArgs
        {
            public GroupClickEventArgs(int groupPosition) { GroupPosition = groupPosition; }

            public bool Handled { get; set; } = true;
            public int GroupPosition { get; }
        }

        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(int groupPosition, int childPosition)
            {
                GroupPosition = groupPosition;
                ChildPosition = childPosition;
            }

            public bool Handled { get; set; } = true;
            public int GroupPosition { get; }
            public int ChildPosition { get; }
        }
    }
}
