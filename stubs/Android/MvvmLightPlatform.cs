/*
 * Stand-in for MvvmLight's Android platform (GalaSoft.MvvmLight.Platform for MonoAndroid), which
 * no registry serves for this framework: ActivityBase, NavigationService, DialogService and the
 * GetAdapter helper, whose list rows follow the collection's changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Host;
using Android.Views;
using Android.Widget;

namespace GalaSoft.MvvmLight.Views
{
    public class ActivityBase : Activity
    {
        public static ActivityBase CurrentActivity { get; private set; }

        /// <summary>
        /// This stub posts the back press to the main thread, where MvvmLight's ActivityBase.GoBack
        /// calls OnBackPressed at once.
        /// </summary>
        public static void GoBack() => Device.Post(() => CurrentActivity?.OnBackPressed());

        protected override void OnResume()
        {
            CurrentActivity = this;
            base.OnResume();
        }
    }

    public class NavigationService : INavigationService
    {
        const string ParameterKeyName = "ParameterKey";
        readonly Dictionary<string, Type> pagesByKey = new Dictionary<string, Type>();
        readonly Dictionary<string, object> parametersByKey = new Dictionary<string, object>();

        public string CurrentPageKey
        {
            get
            {
                var current = ActivityBase.CurrentActivity;
                foreach (var page in pagesByKey)
                    if (current != null && page.Value == current.GetType())
                        return page.Key;
                return null;
            }
        }

        public void Configure(string key, Type activityType)
        {
            lock (pagesByKey)
                pagesByKey[key] = activityType;
        }

        public void GoBack() => ActivityBase.GoBack();

        public void NavigateTo(string pageKey) => NavigateTo(pageKey, null);

        public void NavigateTo(string pageKey, object parameter)
        {
            if (ActivityBase.CurrentActivity == null)
                throw new InvalidOperationException("No CurrentActivity found");
            Type type;
            lock (pagesByKey)
            {
                if (!pagesByKey.TryGetValue(pageKey, out type))
                    throw new ArgumentException("No such page: " + pageKey + ". Did you forget to call NavigationService.Configure?", nameof(pageKey));
            }
            var intent = new Intent(ActivityBase.CurrentActivity, type);
            if (parameter != null)
            {
                lock (parametersByKey)
                {
                    var guid = Guid.NewGuid().ToString();
                    parametersByKey.Add(guid, parameter);
                    intent.PutExtra(ParameterKeyName, guid);
                }
            }
            ActivityBase.CurrentActivity.StartActivity(intent);
        }

        public T GetAndRemoveParameter<T>(Intent intent)
        {
            var key = intent?.GetStringExtra(ParameterKeyName);
            if (key == null)
                return default;
            lock (parametersByKey)
            {
                if (!parametersByKey.TryGetValue(key, out var parameter))
                    return default;
                parametersByKey.Remove(key);
                return (T)parameter;
            }
        }
    }

    public class DialogService : IDialogService
    {
        public Task ShowError(string message, string title, string buttonText, Action afterHideCallback) =>
            Device.ShowDialog(title, message, buttonText ?? "OK", afterHideCallback);

        public Task ShowError(Exception error, string title, string buttonText, Action afterHideCallback) =>
            ShowError(error.Message, title, buttonText, afterHideCallback);

        public Task ShowMessage(string message, string title) => ShowError(message, title, "OK", null);

        public Task ShowMessage(string message, string title, string buttonText, Action afterHideCallback) =>
            ShowError(message, title, buttonText, afterHideCallback);

        // Nothing in the app asks a question with two buttons: the device's dialogs have one.
        public Task<bool> ShowMessage(string message, string title, string buttonConfirmText, string buttonCancelText, Action<bool> afterHideCallback) =>
            throw new NotSupportedException("a dialog with a cancel button");

        public Task ShowMessageBox(string message, string title) => ShowMessage(message, title);
    }
}

namespace GalaSoft.MvvmLight.Helpers
{
    public class ObservableAdapter<T> : BaseAdapter<T>
    {
        IList<T> list;

        public IList<T> DataSource
        {
            get => list;
            set
            {
                if (list is INotifyCollectionChanged old)
                    old.CollectionChanged -= HandleCollectionChanged;
                list = value;
                if (list is INotifyCollectionChanged notifying)
                    notifying.CollectionChanged += HandleCollectionChanged;
            }
        }

        public Func<int, T, View, View> GetTemplateDelegate { get; set; }

        public override int Count => list?.Count ?? 0;

        public override View GetView(int position, View convertView, ViewGroup parent) =>
            GetTemplateDelegate?.Invoke(position, list[position], convertView);

        void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged();
    }

    public static class ExtensionsAndroid
    {
        public static ObservableAdapter<T> GetAdapter<T>(this ObservableCollection<T> collection, Func<int, T, View, View> getTemplateDelegate) =>
            new ObservableAdapter<T> { DataSource = collection, GetTemplateDelegate = getTemplateDelegate };

        public static ObservableAdapter<T> GetAdapter<T>(this IList<T> list, Func<int, T, View, View> getTemplateDelegate) =>
            new ObservableAdapter<T> { DataSource = list, GetTemplateDelegate = getTemplateDelegate };
    }
}
