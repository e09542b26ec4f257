// Stand-in for the Android host API: android.content (Context, ContextWrapper, Intent, BroadcastReceiver); a context and an intent keep what is put in them.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    [Register("android/content/Context", DoNotGenerateAcw = true)]
    public abstract partial class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string ConnectivityService = "connectivity";
        public const string NotificationService = "notification";
        public const string LocationService = "location";
        public const string RestrictionsService = "restrictions";

        protected Context()
        {
        }

        protected Context(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        static readonly Android.Content.Res.Resources _hostResources = new Android.Content.Res.Resources(new Android.Util.DisplayMetrics(), new Android.Content.Res.Configuration());
        static readonly Android.Content.Res.Resources.Theme _hostTheme = _hostResources.NewTheme();
        static readonly Android.Content.PM.PackageManager _hostPackageManager = new Android.Content.PM.PackageManager();

        /// <summary>
        /// Each context returns itself here, not the one Application object of the process as on
        /// Android; ContextWrapper passes the call on to its base context.
        /// </summary>
        public virtual Context ApplicationContext => this;

        public virtual Android.Content.Res.Resources Resources => _hostResources;

        public virtual Android.Content.Res.Resources.Theme Theme => _hostTheme;

        public virtual Android.Content.PM.PackageManager PackageManager => _hostPackageManager;

        static readonly ContentResolver _hostContentResolver = new ContentResolver();

        public virtual ContentResolver ContentResolver => _hostContentResolver;

        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => Resources.GetDrawable(id, Theme);

        public string GetString(int resId) => Resources.GetString(resId);

        public virtual Android.Content.PM.ApplicationInfo ApplicationInfo => PackageManager.GetPackageInfo(PackageName, 0).ApplicationInfo;

        // The package that the app's manifest (AndroidManifest.xml beside the program) names, else the program's name.
        public virtual string PackageName => _packageName.Value;

        static readonly Lazy<string> _packageName = new Lazy<string>(() =>
        {
            var manifest = System.IO.Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
            return System.IO.File.Exists(manifest)
                ? (string)System.Xml.Linq.XDocument.Load(manifest).Root.Attribute("package") ?? AppDomain.CurrentDomain.FriendlyName
                : AppDomain.CurrentDomain.FriendlyName;
        });

        public virtual Java.IO.File FilesDir => AppDir("files");

        public virtual Java.IO.File CacheDir => AppDir("cache");

        // The system services of the host: connectivity, the input method, notifications and location; no other runs here.
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ConnectivityService:
                    return _connectivityManager;
                case InputMethodService:
                    return _inputMethodManager;
                case NotificationService:
                    return _notificationManager;
                case LocationService:
                    return _locationManager;
                case CameraService:
                    return _cameraManager;
                case WindowService:
                    return new Android.Views.HostWindowManager(this);
                case RestrictionsService:
                    // A new manager is made on each call, over app_restrictions.xml in the app's
                    // data folder, rather than handed out by the system as on Android.
                    return new RestrictionsManager(System.IO.Path.Combine(AppDir("").AbsolutePath, "app_restrictions.xml"));
                default:
                    return null;
            }
        }

        static readonly Android.App.NotificationManager _notificationManager = new Android.App.NotificationManager();

        static readonly Android.Views.InputMethods.InputMethodManager _inputMethodManager = new Android.Views.InputMethods.InputMethodManager();

        static readonly Android.Net.ConnectivityManager _connectivityManager = new Android.Net.ConnectivityManager();

        static readonly Android.Locations.LocationManager _locationManager = new Android.Locations.LocationManager();

        // An intent that names an activity type starts that activity in this process; any other intent goes to the other apps that the host plays.
        public virtual void StartActivity(Intent intent)
        {
            if (intent == null)
            {
                throw new ArgumentNullException(nameof(intent));
            }
            if (intent.Component == null && Android.App.OtherApps.Started?.Invoke(intent) == true)
            {
                return;
            }
            // An intent with no component that the other-apps hook does not take throws here;
            // Android would still search the installed apps' intent filters.
            if (intent.Component == null || !typeof(Android.App.Activity).IsAssignableFrom(intent.Component))
            {
                throw new ActivityNotFoundException("No Activity found to handle Intent { act=" + intent.Action + " dat=" + intent.Data + " }");
            }
            // The activity is started within this call, whereas Android's startActivity returns at
            // once and launches the activity later.
            new Android.App.Instrumentation().StartActivitySync(ApplicationContext as Android.App.Application ?? Android.App.Application.Context as Android.App.Application, intent);
        }

        // Under the user's data folder, made where it does not exist yet.
        internal Java.IO.File AppDir(string name)
        {
            var dir = new Java.IO.File(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), PackageName, name));
            dir.Mkdirs();
            return dir;
        }
    }

    [Register("android/content/ContextWrapper", DoNotGenerateAcw = true)]
    public class ContextWrapper : Context
    {
        public ContextWrapper(Context @base)
        {
            BaseContext = @base;
        }

        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public virtual Context BaseContext { get; private set; }

        /// <summary>
        /// With no base context the wrapper falls back to the Context defaults; Android's
        /// ContextWrapper fails on a null base instead.
        /// </summary>
        public override Context ApplicationContext => BaseContext != null ? BaseContext.ApplicationContext : this;

        public override string PackageName => BaseContext != null ? BaseContext.PackageName : base.PackageName;

        public override Android.Content.Res.Resources Resources => BaseContext != null ? BaseContext.Resources : base.Resources;

        public override Android.Content.Res.Resources.Theme Theme => BaseContext != null ? BaseContext.Theme : base.Theme;

        public override Android.Content.PM.PackageManager PackageManager => BaseContext != null ? BaseContext.PackageManager : base.PackageManager;

        public override Java.Lang.Object GetSystemService(string name)
        {
            return BaseContext != null ? BaseContext.GetSystemService(name) : base.GetSystemService(name);
        }

        public override void StartActivity(Intent intent)
        {
            if (BaseContext != null)
            {
                BaseContext.StartActivity(intent);
            }
            else
            {
                base.StartActivity(intent);
            }
        }

        protected virtual void AttachBaseContext(Context @base)
        {
            // A second call replaces the base context; Android throws once a base has been set.
            BaseContext = @base;
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        MultipleTask = 0x08000000,
        ClearTop = 0x04000000,
        ForwardResult = 0x02000000,
        BroughtToFront = 0x00400000,
        ResetTaskIfNeeded = 0x00200000,
        NoAnimation = 0x00010000,
        ClearTask = 0x00008000,
        GrantReadUriPermission = 0x00000001,
        GrantWriteUriPermission = 0x00000002,
    }

    // An intent keeps its action, data, type, categories, flags and extras.
    [Register("android/content/Intent", DoNotGenerateAcw = true)]
    public partial class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionEdit = "android.intent.action.EDIT";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionCreateDocument = "android.intent.action.CREATE_DOCUMENT";
        public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        readonly List<string> _categories = new List<string>();
        Bundle _extras;

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>
        /// The context is ignored and only the type is kept; Android builds the component from the
        /// context's package and the class.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string Type { get; set; }

        public ActivityFlags Flags { get; set; }

        // The managed type of the activity, service or receiver that the intent names.
        public Type Component { get; set; }

        public ICollection<string> Categories => _categories;

        public Bundle Extras => _extras;

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public string Package { get; set; }

        public Intent SetPackage(string package)
        {
            Package = package;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent AddCategory(string category)
        {
            if (!_categories.Contains(category))
            {
                _categories.Add(category);
            }
            return this;
        }

        public bool HasExtra(string name) => _extras != null && _extras.ContainsKey(name);

        public Intent PutExtra(string name, string value) => Put(b => b.PutString(name, value));

        public Intent PutExtra(string name, int value) => Put(b => b.PutInt(name, value));

        public Intent PutExtra(string name, long value) => Put(b => b.PutLong(name, value));

        public Intent PutExtra(string name, bool value) => Put(b => b.PutBoolean(name, value));

        public Intent PutExtra(string name, Bundle value) => Put(b => b.PutBundle(name, value));

        public Intent PutExtra(string name, int[] value) => Put(b => b.PutIntArray(name, value));

        public Intent PutExtra(string name, string[] value) => Put(b => b.PutStringArray(name, value));

        // The activity that would take the intent: an activity of this app named by the intent, else one of the device's
        // other apps where the host plays them.
        public ComponentName ResolveActivity(Android.Content.PM.PackageManager pm)
        {
            // The package manager is not consulted, and any implicit intent counts as handled once
            // the hook is set.
            return Component != null && typeof(Android.App.Activity).IsAssignableFrom(Component)
                ? new ComponentName(Android.App.Application.Context?.PackageName, Component.FullName)
                : Component == null && Android.App.OtherApps.Started != null ? new ComponentName("android", Action)
                : null;
        }

        public int[] GetIntArrayExtra(string name) => _extras?.GetIntArray(name);

        public Intent PutExtra(string name, IParcelable value) => Put(b => b.PutParcelable(name, value));

        public string GetStringExtra(string name) => _extras?.GetString(name);

        public bool GetBooleanExtra(string name, bool defaultValue) => _extras != null ? _extras.GetBoolean(name, defaultValue) : defaultValue;

        public Java.Lang.Object GetParcelableExtra(string name) => _extras?.GetParcelable(name);

        public int DescribeContents() => 0;

        /// <summary>
        /// Writes nothing to the parcel; Android writes the intent's action, data, flags and
        /// extras.
        /// </summary>
        public void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags)
        {
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
        }

        Intent Put(Action<Bundle> put)
        {
            if (_extras == null)
            {
                _extras = new Bundle();
            }
            put(_extras);
            return this;
        }
    }

    [Register("android/content/ActivityNotFoundException", DoNotGenerateAcw = true)]
    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message)
            : base(message)
        {
        }
    }

    [Register("android/content/BroadcastReceiver", DoNotGenerateAcw = true)]
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver()
        {
        }

        public abstract void OnReceive(Context context, Intent intent);
    }
}
