// Stand-in for the Android host API: android.app (Application, Activity with the lifecycle methods, Instrumentation for the start to call them).
using System;
using System.Linq;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1,
    }

    [Register("android/app/Application", DoNotGenerateAcw = true)]
    public class Application : ContextWrapper
    {
        static Application _current;

        readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

        public Application()
            : base((Context)null)
        {
            _current = this;
        }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            _current = this;
        }

        // The application context of the running program: the application the host made last.
        public static Context Context => _current;

        public override Context ApplicationContext => this;

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (_callbacks)
            {
                _callbacks.Add(callback);
            }
        }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (_callbacks)
            {
                _callbacks.Remove(callback);
            }
        }

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            IActivityLifecycleCallbacks[] callbacks;
            lock (_callbacks)
            {
                callbacks = _callbacks.ToArray();
            }
            foreach (var callback in callbacks)
            {
                call(callback);
            }
        }

        [Register("android/app/Application$ActivityLifecycleCallbacks", "", "Android.App.Application/IActivityLifecycleCallbacksInvoker")]
        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);

            void OnActivityStarted(Activity activity);

            void OnActivityResumed(Activity activity);

            void OnActivityPaused(Activity activity);

            void OnActivityStopped(Activity activity);

            void OnActivitySaveInstanceState(Activity activity, Bundle outState);

            void OnActivityDestroyed(Activity activity);
        }
    }

    // An activity: its lifecycle methods tell the application's lifecycle callbacks, as on a device.
    [Register("android/app/Activity", DoNotGenerateAcw = true)]
    public partial class Activity : ContextThemeWrapper
    {
        public Activity()
        {
        }

        protected Activity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public Application Application => ApplicationContext as Application;

        public virtual Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        public bool IsDestroyed { get; private set; }

        /// <summary>
        /// Stored only; Android also turns the screen to the requested orientation.
        /// </summary>
        public virtual ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        Window _window;

        public View ContentView { get; private set; }

        public Window Window => _window ?? (_window = new Window(this));

        Result _resultCode = Result.Canceled;
        Intent _resultData;

        // The activity and request code that an app activity started for a result answers, by the intent that started it.
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Intent, Tuple<Activity, int>> _resultTo
            = new System.Runtime.CompilerServices.ConditionalWeakTable<Intent, Tuple<Activity, int>>();

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        // The views of the layout resource, inflated into the window's content.
        public virtual void SetContentView(int layoutResID)
        {
            SetContentView(LayoutInflater.Inflate(layoutResID, null));
        }

        public virtual void SetContentView(View view)
        {
            ContentView = view;
            Window.SetContentView(view);
        }

        public T FindViewById<T>(int id)
            where T : View
        {
            return Window.FindViewById<T>(id);
        }

        public View FindViewById(int id)
        {
            return Window.FindViewById<View>(id);
        }

        public void SetResult(Result resultCode)
        {
            SetResult(resultCode, null);
        }

        public void SetResult(Result resultCode, Intent data)
        {
            _resultCode = resultCode;
            _resultData = data;
        }

        // As on a device, once the caller's code has run the activity that started this one for a result gets it, the
        // finishing activity pauses, the one below it in the task resumes, and the finishing one is stopped and destroyed.
        public virtual void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (IsDestroyed)
                {
                    return;
                }
                // The result reaches the caller before this activity pauses; Android delivers it
                // after the pause, just before the caller resumes.
                if (Intent != null && _resultTo.TryGetValue(Intent, out var resultTo))
                {
                    resultTo.Item1.OnActivityResult(resultTo.Item2, _resultCode, _resultData);
                }
                var instrumentation = new Instrumentation();
                if (IsResumed)
                {
                    instrumentation.CallActivityOnPause(this);
                    Activity below;
                    lock (_task)
                    {
                        below = _task.LastOrDefault(a => a != this && !a.IsFinishing && !a.IsDestroyed);
                    }
                    if (below != null && !below.IsResumed)
                    {
                        instrumentation.CallActivityOnRestart(below);
                        instrumentation.CallActivityOnStart(below);
                        instrumentation.CallActivityOnResume(below);
                    }
                }
                instrumentation.CallActivityOnStop(this);
                instrumentation.CallActivityOnDestroy(this);
            });
        }

        internal bool IsResumed { get; private set; }

        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            // The camera app, the photo picker and the file chooser are the host's (OtherApps); their answer comes back.
            if (intent.Component == null && OtherApps.Answers(intent, out var data))
            {
                new Handler(Looper.MainLooper).Post(() => OnActivityResult(requestCode, data != null ? Result.Ok : Result.Canceled, data));
                return;
            }
            // A negative request code is recorded and answered here too; Android returns no result
            // when the code is below 0.
            _resultTo.AddOrUpdate(intent, Tuple.Create(this, requestCode));
            StartActivity(intent);
        }

        /// <summary>
        /// Always starts the activity and returns true, ignoring requestCode; Android returns
        /// false, starting nothing, when no new activity is needed.
        /// </summary>
        public bool StartActivityIfNeeded(Intent intent, int requestCode)
        {
            StartActivity(intent);
            return true;
        }

        // No transition is drawn on the host.
        public void OverridePendingTransition(int enterAnim, int exitAnim)
        {
        }

        public void RunOnUiThread(Action action)
        {
            var main = Looper.MainLooper;
            if (main.IsCurrentThread)
            {
                action();
            }
            else
            {
                new Handler(main).Post(action);
            }
        }

        /// <summary>
        /// Android throws SuperNotCalledException when an override of a lifecycle method skips the
        /// base call; nothing checks that here.
        /// </summary>
        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
            Application?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        }

        protected internal virtual void OnStart()
        {
            Application?.Dispatch(c => c.OnActivityStarted(this));
        }

        protected internal virtual void OnRestart()
        {
        }

        protected internal virtual void OnResume()
        {
            IsResumed = true;
            Application?.Dispatch(c => c.OnActivityResumed(this));
        }

        protected internal virtual void OnPause()
        {
            IsResumed = false;
            Application?.Dispatch(c => c.OnActivityPaused(this));
        }

        protected internal virtual void OnStop()
        {
            Application?.Dispatch(c => c.OnActivityStopped(this));
        }

        protected internal virtual void OnDestroy()
        {
            IsDestroyed = true;
            lock (_task)
            {
                _task.Remove(this);
            }
            Application?.Dispatch(c => c.OnActivityDestroyed(this));
        }

        protected internal virtual void OnNewIntent(Intent intent)
        {
        }

        /// <summary>
        /// Puts no view state into the bundle, and OnRestoreInstanceState restores none; Android's
        /// versions save and restore the state of views that have ids.
        /// </summary>
        protected internal virtual void OnSaveInstanceState(Bundle outState)
        {
            Application?.Dispatch(c => c.OnActivitySaveInstanceState(this, outState));
        }

        protected internal virtual void OnRestoreInstanceState(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        // Called once the activity's enter transition is over; the host draws none, so right after the first resume.
        public virtual void OnEnterAnimationComplete()
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        // The window shows once the activity has resumed, and goes with the activity.
        internal void MakeVisible()
        {
            if (!Window.DecorView.IsAttachedToWindow)
            {
                Window.DecorView.DispatchAttachedToWindow();
            }
        }

        internal void RemoveWindow()
        {
            if (Window.DecorView.IsAttachedToWindow)
            {
                Window.DecorView.DispatchDetachedFromWindow();
            }
        }

        internal void Attach(Context baseContext, Intent intent)
        {
            AttachBaseContext(baseContext);
            Intent = intent;
            lock (_task)
            {
                _task.Add(this);
            }
        }
    }

    // Drives an application and its activities through their lifecycle, as the Android framework does.
    [Register("android/app/Instrumentation", DoNotGenerateAcw = true)]
    public class Instrumentation : Java.Lang.Object
    {
        public void CallApplicationOnCreate(Application app)
        {
            app.OnCreate();
        }

        // The activity being started; one it starts meanwhile (from its OnCreate) starts after it, as on a device.
        static Activity _starting;

        // Makes the activity of the intent's component, attached to the application, and runs it up to resumed.
        // The activity in front pauses first and stops once the new one has resumed.
        // A NewTask start of the launcher activity while it runs brings its task to the front, as a launcher does: the task's
        // top activity restarts and resumes, and no new one is made.
        public Activity StartActivitySync(Application app, Intent intent)
        {
            // While another activity is starting, this returns null and starts the new one later
            // from the main looper; Android's StartActivitySync waits and returns the started
            // activity.
            if (_starting != null)
            {
                new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() => StartActivitySync(app, intent));
                return null;
            }
            Activity front, running;
            lock (Activity._task)
            {
                front = Activity._task.LastOrDefault(a => a.IsResumed);
                running = (intent.Flags & Android.Content.ActivityFlags.NewTask) != 0 && intent.Categories?.Contains(Android.Content.Intent.CategoryLauncher) == true
                    && Activity._task.Any(a => a.GetType() == intent.Component && !a.IsFinishing && !a.IsDestroyed)
                    ? Activity._task.LastOrDefault(a => a != front && !a.IsFinishing && !a.IsDestroyed) : null;
            }
            if (running != null && running == front)
            {
                return running;
            }
            if (front != null)
            {
                CallActivityOnPause(front);
            }
            var activity = running ?? (Activity)System.Activator.CreateInstance(intent.Component);
            if (running == null)
            {
                activity.Attach(app, intent);
            }
            _starting = activity;
            try
            {
                if (running != null)
                {
                    CallActivityOnRestart(activity);
                }
                else
                {
                    // The bundle is always null here, since no activity is recreated from saved
                    // state.
                    CallActivityOnCreate(activity, null);
                }
                CallActivityOnStart(activity);
                CallActivityOnResume(activity);
            }
            finally
            {
                _starting = null;
            }
            activity.OnEnterAnimationComplete();
            if (front != null && !front.IsFinishing)
            {
                CallActivityOnStop(front);
            }
            return activity;
        }

        public void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.OnCreate(icicle);

        public void CallActivityOnStart(Activity activity) => activity.OnStart();

        public void CallActivityOnRestart(Activity activity) => activity.OnRestart();

        public void CallActivityOnResume(Activity activity)
        {
            activity.OnResume();
            activity.MakeVisible();
        }

        public void CallActivityOnPause(Activity activity) => activity.OnPause();

        public void CallActivityOnStop(Activity activity) => activity.OnStop();

        public void CallActivityOnDestroy(Activity activity)
        {
            activity.RemoveWindow();
            activity.OnDestroy();
        }

        public void CallActivityOnNewIntent(Activity activity, Intent intent) => activity.OnNewIntent(intent);

        public void CallActivityOnSaveInstanceState(Activity activity, Bundle outState) => activity.OnSaveInstanceState(outState);

        public void CallActivityOnRestoreInstanceState(Activity activity, Bundle savedInstanceState) => activity.OnRestoreInstanceState(savedInstanceState);
    }
}

namespace Android.Content.Res
{
    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
    }

    [Register("android/content/res/Configuration", DoNotGenerateAcw = true)]
    public sealed partial class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; }
    }
}

namespace Android.App
{
    /// <summary>
    /// Android's Service declares OnBind abstract and has OnStartCommand; this stub has neither.
    /// </summary>
    [Register("android/app/Service", DoNotGenerateAcw = true)]
    public abstract class Service : ContextWrapper
    {
        protected Service()
            : base((Context)null)
        {
        }

        public virtual void OnCreate()
        {
        }

        public virtual void OnDestroy()
        {
        }
    }
}
