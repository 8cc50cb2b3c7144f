/*
 * The device of the Android stand-in: one main thread that runs every lifecycle call, click and
 * activity start (async continuations come back to it, as on Android), the back stack, dialogs,
 * toasts, the progress HUD, intents for other apps, the camera count and picture, the resource
 * names of the app's Resource class, and the screen printer and commands of the device console.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    public static class Device
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly List<Activity> stack = new List<Activity>();
        static readonly HashSet<Activity> stopped = new HashSet<Activity>();
        static readonly ConcurrentQueue<string> shown = new ConcurrentQueue<string>();
        static readonly ConcurrentDictionary<string, Type> viewTypes = new ConcurrentDictionary<string, Type>();
        static Thread mainThread;
        static int busy;
        static int operations;
        static Type resourceClass;
        static Dialog dialog;

        public static int CameraCount { get; set; } = 1;

        // A back camera with neither flash nor continuous focus.
        public static bool BasicCamera { get; set; }

        // The picture the back camera points at: grey levels, row by row.
        public static byte[] CameraPicture { get; set; }
        public static int CameraPictureWidth { get; set; }
        public static int CameraPictureHeight { get; set; }

        public static string Hud { get; private set; }

        public static Activity Top => stack.LastOrDefault();

        #region Resources

        public static string ResourceName(string kind, int id) =>
            resourceClass.GetNestedType(kind).GetFields().First(f => (int)f.GetValue(null) == id).Name;

        public static int ResourceId(string kind, string name) =>
            (int)(resourceClass.GetNestedType(kind).GetField(name) ?? throw new ArgumentException("No resource " + kind + "." + name)).GetValue(null);

        // The view class of a layout tag, looked up once per tag.
        public static Type ViewType(string tag) => viewTypes.GetOrAdd(tag.Split('.').Last(), name =>
            AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .First(t => t.Name == name && typeof(View).IsAssignableFrom(t)));

        public static IEnumerable<View> Walk(View root) => new[] { root }.Concat(root.Children.SelectMany(Walk));

        #endregion

        #region Main thread

        class MainLooper : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Device.Post(() => d(state));

            public override void OperationStarted() => Interlocked.Increment(ref operations);

            public override void OperationCompleted() => Interlocked.Decrement(ref operations);
        }

        public static void Post(Action action) => queue.Add(action);

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainLooper());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                Interlocked.Increment(ref busy);
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // An exception from a queued action does not end the app, as an uncaught one
                    // on Android's main thread would: it becomes a crash line on the next screen,
                    // and the loop goes on with the next queued action.
                    shown.Enqueue("crash: " + e.GetBaseException().GetType().Name + ": " + e.GetBaseException().Message);
                    Console.Error.WriteLine("FATAL EXCEPTION: " + e);
                }
                finally
                {
                    Interlocked.Decrement(ref busy);
                }
            }
        }

        public static void RunOnMain(Action action)
        {
            if (Thread.CurrentThread == mainThread)
            {
                action();
                return;
            }
            using var done = new ManualResetEventSlim();
            Post(() =>
            {
                try { action(); }
                finally { done.Set(); }
            });
            done.Wait();
        }

        // Returns once the main thread has nothing queued, running or awaited for a little while.
        public static void WaitIdle()
        {
            var deadline = DateTime.UtcNow.AddSeconds(60);
            for (var quiet = 0; quiet < 5 && DateTime.UtcNow < deadline; Thread.Sleep(20))
                quiet = queue.Count == 0 && busy == 0 && operations == 0 ? quiet + 1 : 0;
        }

        #endregion

        #region Activities

        public static void Boot(Assembly app)
        {
            resourceClass = app.GetTypes().First(t => t.Name == "Resource" && !t.IsNested);
            mainThread = new Thread(Loop) { IsBackground = true, Name = "main" };
            mainThread.Start();
            Post(() =>
            {
                var type = app.GetTypes().First(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
                var application = (Application)Activator.CreateInstance(type, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
                Application.Context = application;
                application.OnCreate();
                var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                application.StartActivity(new Intent(application, launcher));
            });
        }

        static ActivityAttribute Attribute(Activity activity) => activity.GetType().GetCustomAttribute<ActivityAttribute>() ?? new ActivityAttribute();

        public static void StartActivity(Intent intent) => Post(() => Launch(intent));

        static void Launch(Intent intent)
        {
            // An intent without a component starts nothing here, where Android would resolve it to
            // another app. It is only recorded as an intent line for the next screen.
            if (intent.Component == null)
            {
                shown.Enqueue("intent: " + intent.Action + " " + intent.Data + (intent.Type == null ? "" : " (" + intent.Type + ")"));
                return;
            }
            var previous = Top;
            if (previous != null && !stopped.Contains(previous))
                previous.PerformPause();
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            stack.Add(activity);
            activity.PerformCreate();
            if (!activity.IsFinishing)
            {
                activity.PerformResume();
                Attach(activity);
            }
            if (previous != null && stack.Contains(previous))
            {
                if (Attribute(previous).NoHistory)
                    Close(previous);
                else
                    Stop(previous);
            }
        }

        static IEnumerable<TextureView> Textures(Activity activity) =>
            activity.ContentView == null ? Enumerable.Empty<TextureView>() : Walk(activity.ContentView).OfType<TextureView>();

        static void Attach(Activity activity)
        {
            foreach (var texture in Textures(activity))
                Post(texture.Attach);
        }

        static void Stop(Activity activity)
        {
            if (!stopped.Add(activity))
                return;
            foreach (var texture in Textures(activity).Where(t => t.Surface != null))
                texture.Detach();
            activity.PerformStop();
        }

        static void Close(Activity activity)
        {
            activity.IsFinishing = true;
            Stop(activity);
            activity.PerformDestroy();
            stack.Remove(activity);
            stopped.Remove(activity);
        }

        public static void Finish(Activity activity)
        {
            activity.IsFinishing = true;
            Post(() =>
            {
                if (!stack.Contains(activity))
                    return;
                // The order differs from Android. Android resumes the activity beneath before it
                // stops and destroys the finished one. Here the finished activity is paused,
                // stopped and destroyed first, and only then is the one beneath restarted and
                // resumed.
                var wasTop = activity == Top;
                if (wasTop && !stopped.Contains(activity))
                    activity.PerformPause();
                Close(activity);
                if (wasTop && Top != null && stopped.Remove(Top))
                {
                    Top.PerformRestart();
                    Top.PerformResume();
                    Attach(Top);
                }
            });
        }

        #endregion

        #region Dialogs, toasts, HUD

        class Dialog
        {
            public string Title, Message, Button;
            public Action Callback;
            public TaskCompletionSource<bool> Closed;
        }

        public static Task ShowDialog(string title, string message, string button, Action afterHideCallback)
        {
            var closed = new TaskCompletionSource<bool>();
            // Unlike an Android dialog, this one cannot be closed by a back press or a tap
            // outside. Its task completes only when the console's ok command clears it, and that
            // command runs the callback first.
            Post(() => dialog = new Dialog { Title = title, Message = message, Button = button, Callback = afterHideCallback, Closed = closed });
            return closed.Task;
        }

        /// <summary>
        /// A toast has no display time here. It stays as one line until the next Screen call
        /// dequeues and prints it.
        /// </summary>
        public static void ShowToast(string text) => shown.Enqueue("toast: " + text);

        public static void ShowHud(string status) => Hud = status ?? string.Empty;

        public static void DismissHud() => Hud = null;

        #endregion

        #region Console

        public static string Screen()
        {
            var screen = new StringBuilder();
            RunOnMain(() =>
            {
                var top = Top;
                screen.AppendLine("=== " + (top == null ? "(app closed)" : top.GetType().Name));
                if (top != null)
                {
                    var bar = top.ActionBar;
                    if (!bar.IsShowing)
                        screen.AppendLine("actionbar: (hidden)");
                    else if (bar.ShowCustom && bar.CustomView != null)
                        Print(screen.AppendLine("actionbar:"), bar.CustomView, 1);
                    else
                        screen.AppendLine("actionbar: " + (bar.HomeAsUp ? "< " : "") + (bar.Title ?? top.Title ?? Attribute(top).Label ?? ""));
                    if (top.ContentView != null)
                        Print(screen, top.ContentView, 0);
                }
                if (dialog != null)
                    screen.AppendLine("dialog: " + dialog.Title + " | " + dialog.Message + " | [" + dialog.Button + "]");
                if (Hud != null)
                    screen.AppendLine("hud: " + Hud);
                if (Android.Hardware.Camera.IsOpen)
                    screen.AppendLine("camera: open");
                while (shown.TryDequeue(out var line))
                    screen.AppendLine(line);
            });
            return screen.Append("===").ToString();
        }

        static void Print(StringBuilder screen, View view, int depth)
        {
            if (view.Id != -1)
            {
                var gone = view.Visibility == ViewStates.Gone;
                var shows = gone ? "(gone)" : view.Shows;
                screen.AppendLine(new string(' ', 2 * depth) + ResourceName("Id", view.Id) + ":" + (shows == null ? "" : " " + shows));
                if (gone)
                    return;
                depth++;
            }
            if (!(view is AdapterView))
                foreach (var child in view.Children)
                    Print(screen, child, depth);
        }

        static void Act<T>(T view, Action<T> action) => RunOnMain(() => action(view));

        // The view with that id name on the screen, looked up on the main thread.
        static T Find<T>(string name) where T : View
        {
            T found = null;
            var id = ResourceId("Id", name);
            RunOnMain(() => found = FindOnMain<T>(id));
            return found ?? throw new ArgumentException("no " + typeof(T).Name + " " + name + " on the screen");
        }

        static T FindOnMain<T>(int id) where T : View
        {
            var top = Top;
            var roots = new[] { top?.ActionBar.ShowCustom == true ? top.ActionBar.CustomView : null, top?.ContentView };
            var view = roots.Where(r => r != null).SelectMany(Walk).FirstOrDefault(v => v.Id == id && v.Visibility != ViewStates.Gone);
            return view as T;
        }

        class MenuItem : IMenuItem
        {
            public int ItemId { get; set; }
        }

        // Runs one console command and returns the screen once the main thread is idle.
        public static string Execute(string line)
        {
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return Screen();
            int Number(int i) => int.Parse(words[i].Split(' ')[0]);
            try
            {
                switch (words[0])
                {
                    case "screen": break;
                    case "tap": Act(Find<View>(words[1]), v => v.PerformClick()); break;
                    case "type": Act(Find<TextView>(words[1]), v => v.Text = words.Length > 2 ? words[2] : string.Empty); break;
                    case "item": Act(Find<ListView>(words[1]), v => v.PerformItemClick(Number(2))); break;
                    case "longpress": Act(Find<ListView>(words[1]), v => v.PerformLongClick(Number(2))); break;
                    case "select": Act(Find<Spinner>(words[1]), v => v.SetSelection(Number(2))); break;
                    case "group": Act(Find<ExpandableListView>(words[1]), v => v.PerformGroupClick(Number(2))); break;
                    case "child": Act(Find<ExpandableListView>(words[1]), v => v.PerformChildClick(Number(2), int.Parse(words[2].Split(' ')[1]))); break;
                    // Back goes straight to the top activity even while a dialog is showing.
                    // Android's back key would first dismiss a cancelable dialog.
                    case "back": RunOnMain(() => Top?.OnBackPressed()); break;
                    case "up": RunOnMain(() => Top?.OnOptionsItemSelected(new MenuItem { ItemId = Android.Resource.Id.Home })); break;
                    case "ok":
                        Dialog closing = null;
                        RunOnMain(() =>
                        {
                            closing = dialog;
                            dialog = null;
                            closing?.Callback?.Invoke();
                            closing?.Closed.SetResult(true);
                        });
                        if (closing == null)
                            throw new ArgumentException("no dialog open");
                        break;
                    case "camera": LoadPicture(words[1]); break;
                    case "offline":
                    case "online": ((Plugin.Connectivity.ConnectivityImplementation)Plugin.Connectivity.CrossConnectivity.Current).IsConnected = words[0] == "online"; break;
                    case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture))); break;
                    default: return "error: unknown command " + words[0];
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is System.IO.IOException)
            {
                return "error: " + e.Message;
            }
            WaitIdle();
            return Screen();
        }

        // Reads a binary PGM (P5) picture for the back camera.
        static void LoadPicture(string file)
        {
            var bytes = System.IO.File.ReadAllBytes(file);
            var fields = new List<string>();
            var position = 0;
            while (fields.Count < 4)
            {
                if (bytes[position] == '#')
                    while (bytes[position] != '\n') position++;
                else if (!char.IsWhiteSpace((char)bytes[position]))
                {
                    var start = position;
                    while (!char.IsWhiteSpace((char)bytes[position])) position++;
                    fields.Add(Encoding.ASCII.GetString(bytes, start, position - start));
                    continue;
                }
                position++;
            }
            if (fields[0] != "P5" || fields[3] != "255")
                throw new System.IO.IOException("not a binary 8-bit PGM: " + file);
            CameraPictureWidth = int.Parse(fields[1]);
            CameraPictureHeight = int.Parse(fields[2]);
            CameraPicture = bytes.Skip(position + 1).Take(CameraPictureWidth * CameraPictureHeight).ToArray();
        }

        #endregion
    }
}
