// Stand-in for the Android host API: android.appwidget (AppWidgetManager, AppWidgetProvider, AppWidgetProviderInfo),
// android.widget.RemoteViews (the view updates it carries, kept in order) and android.app.PendingIntent. The host's
// home screen places widgets (AppWidgetManager.BindAppWidget); the manager keeps each widget's provider, options and
// last views.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Appwidget
{
    [Register("android/appwidget/AppWidgetProviderInfo", DoNotGenerateAcw = true)]
    public class AppWidgetProviderInfo : Java.Lang.Object
    {
        public ComponentName Provider { get; set; }
    }

    [Register("android/appwidget/AppWidgetManager", DoNotGenerateAcw = true)]
    public class AppWidgetManager : Java.Lang.Object
    {
        public const string ActionAppwidgetUpdate = "android.appwidget.action.APPWIDGET_UPDATE";
        public const string ExtraAppwidgetIds = "appWidgetIds";
        public const string OptionAppwidgetMinWidth = "appWidgetMinWidth";
        public const string OptionAppwidgetMinHeight = "appWidgetMinHeight";
        public const string OptionAppwidgetMaxWidth = "appWidgetMaxWidth";
        public const string OptionAppwidgetMaxHeight = "appWidgetMaxHeight";

        static readonly AppWidgetManager _instance = new AppWidgetManager();

        readonly Dictionary<int, (AppWidgetProviderInfo Info, Bundle Options, Android.Widget.RemoteViews Views)> _widgets = new Dictionary<int, (AppWidgetProviderInfo, Bundle, Android.Widget.RemoteViews)>();
        int _nextId = 1;

        /// <summary>
        /// The context is ignored and one manager is shared by the whole process, whereas on
        /// Android the manager is obtained from the context's system services.
        /// </summary>
        public static AppWidgetManager GetInstance(Context context) => _instance;

        // The home screen places a widget of the provider: its id.
        public int BindAppWidget(ComponentName provider, Bundle options)
        {
            lock (_widgets)
            {
                int id = _nextId++;
                _widgets[id] = (new AppWidgetProviderInfo { Provider = provider }, options ?? new Bundle(), null);
                return id;
            }
        }

        public int[] GetAppWidgetIds(ComponentName provider)
        {
            lock (_widgets)
            {
                return _widgets.Where(w => w.Value.Info.Provider.CompareTo(provider) == 0).Select(w => w.Key).ToArray();
            }
        }

        public AppWidgetProviderInfo GetAppWidgetInfo(int appWidgetId)
        {
            lock (_widgets)
            {
                return _widgets.TryGetValue(appWidgetId, out var widget) ? widget.Info : null;
            }
        }

        public Bundle GetAppWidgetOptions(int appWidgetId)
        {
            lock (_widgets)
            {
                return _widgets.TryGetValue(appWidgetId, out var widget) ? widget.Options : new Bundle();
            }
        }

        public void UpdateAppWidget(int appWidgetId, Android.Widget.RemoteViews views)
        {
            lock (_widgets)
            {
                if (_widgets.TryGetValue(appWidgetId, out var widget))
                {
                    _widgets[appWidgetId] = (widget.Info, widget.Options, views);
                }
            }
        }

        // What the home screen shows for the widget: the views last sent.
        public Android.Widget.RemoteViews GetViews(int appWidgetId)
        {
            lock (_widgets)
            {
                return _widgets.TryGetValue(appWidgetId, out var widget) ? widget.Views : null;
            }
        }
    }

    // A receiver of widget broadcasts: an update broadcast with widget ids calls OnUpdate.
    [Register("android/appwidget/AppWidgetProvider", DoNotGenerateAcw = true)]
    public class AppWidgetProvider : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // Only the update broadcast is handled here. Android's AppWidgetProvider also
            // dispatches the options-changed, deleted, enabled and disabled broadcasts, so this
            // stub never calls OnAppWidgetOptionsChanged from OnReceive.
            if (intent?.Action == AppWidgetManager.ActionAppwidgetUpdate)
            {
                var ids = intent.GetIntArrayExtra(AppWidgetManager.ExtraAppwidgetIds);
                if (ids != null && ids.Length > 0)
                {
                    OnUpdate(context, AppWidgetManager.GetInstance(context), ids);
                }
            }
        }

        public virtual void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
        }

        public virtual void OnAppWidgetOptionsChanged(Context context, AppWidgetManager appWidgetManager, int appWidgetId, Bundle newOptions)
        {
        }
    }
}

namespace Android.Widget
{
    // The views of a layout for another process (the home screen), as the list of changes to make on them.
    [Register("android/widget/RemoteViews", DoNotGenerateAcw = true)]
    public class RemoteViews : Java.Lang.Object
    {
        public RemoteViews(string packageName, int layoutId)
        {
            PackageName = packageName;
            LayoutId = layoutId;
        }

        public string PackageName { get; }

        public int LayoutId { get; }

        // Each change: the view id, the setter's name and its value.
        public List<(int ViewId, string Method, object Value)> Actions { get; } = new List<(int, string, object)>();

        public void SetTextViewText(int viewId, string text) => Actions.Add((viewId, "setText", text));

        public void SetTextColor(int viewId, Android.Graphics.Color color) => Actions.Add((viewId, "setTextColor", color));

        public void SetViewVisibility(int viewId, ViewStates visibility) => Actions.Add((viewId, "setVisibility", visibility));

        public void SetImageViewResource(int viewId, int srcId) => Actions.Add((viewId, "setImageResource", srcId));

        public void SetImageViewBitmap(int viewId, Android.Graphics.Bitmap bitmap) => Actions.Add((viewId, "setImageBitmap", bitmap));

        public void SetInt(int viewId, string methodName, int value) => Actions.Add((viewId, methodName, value));

        public void SetOnClickPendingIntent(int viewId, Android.App.PendingIntent pendingIntent) => Actions.Add((viewId, "setOnClickPendingIntent", pendingIntent));

        public void AddView(int viewId, RemoteViews nestedView) => Actions.Add((viewId, "addView", nestedView));

        public void RemoveAllViews(int viewId) => Actions.Add((viewId, "removeAllViews", null));
    }
}

namespace Android.App
{
    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 134217728,
        Immutable = 67108864,
        Mutable = 33554432,
    }

    // An intent that another process (the home screen) may send later on the app's behalf.
    [Register("android/app/PendingIntent", DoNotGenerateAcw = true)]
    public sealed partial class PendingIntent : Java.Lang.Object
    {
        readonly Context _context;

        PendingIntent(Context context, Intent intent)
        {
            _context = context;
            Intent = intent;
        }

        public Intent Intent { get; }

        /// <summary>
        /// The request code and flags are ignored, and each call makes a new object. On Android,
        /// flags such as UpdateCurrent, together with a matching request code and intent, decide
        /// whether an existing PendingIntent is reused or updated.
        /// </summary>
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(context, intent);
        }

        public void Send()
        {
            _context.SendBroadcast(Intent);
        }
    }
}
