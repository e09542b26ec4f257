using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Graphics.Drawables;
using AndroidX.AppCompat.App;
using VelreRa.Extensions;
using VelreRa.Logging;
using Cirrious.CrossCore.Droid;
using Cirrious.CrossCore.Platform;
using Inflationx.Calligraphy;
using Inflationx.ViewPump;
using DorvaLin.Android.Core.Activities;
using DorvaLin.Android.Core.Platform;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Framework;
using DorvaLin.CrossApp.Core;
using DorvaLin.CrossApp.Core.Services.Activation;

namespace DorvaLin.Android.Core
{
    /// <summary>
    /// Base android application that takes care of initializing central services
    /// </summary>
    public abstract class ApplicationBase : global::Android.App.Application,
        global::Android.App.Application.IActivityLifecycleCallbacks
    {
        private bool _allActivitiesPaused;
        private bool _suspended;
        /// <summary>
        /// This starts as a NullLogger so the lifecycle handlers have a logger even before OnCreate
        /// replaces it.
        /// </summary>
        private static ILogger _logger = new NullLogger();

        public abstract System.Type[] WidgetProviderTypes { get; }

        /// <summary>
        /// Creates the service registry used throughout the app
        /// </summary>
        protected abstract ServiceRegistry CreateServiceRegistry();

        /// <summary>
        /// Returns the current application instance
        /// </summary>
        internal static ApplicationBase Current { get; private set; }

        /// <summary>
        /// Returns the CrossApplication instance
        /// </summary>
        internal CrossApplication CrossApplication { get; private set; }

        protected ApplicationBase(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();

            // This is set first because HandleActivationActivityAsync reads Current and fails with
            // a null reference if it runs before OnCreate.
            Current = this;
            // The platform log manager must be in place before Get, or _logger would not route to
            // it.
            LogManager.PlatformLogManager = new PlatformLogManager();
            _logger = LogManager.Get("Application");

            // These handlers are registered before the registry and start-up, so failures in the
            // remaining steps get logged.
            RegisterUnhandledExceptionHandler();

            // Create the service registry used throughout the app
            CrossApplication = CrossApplication.Construct(CreateServiceRegistry());

            //Registers the DataContext as the Android DataContext, this can be changed in App settings.
            DorvaLin.Android.Core.Activities.AppActivity.RegisterDataContext(CrossApplication.ViewModel);

            //Fonts handling
            ViewPump.Init(ViewPump.InvokeBuilder()
                .AddInterceptor(new CalligraphyInterceptor(
                    new CalligraphyConfig.Builder()
                        .SetDefaultFontPath(this.GetThemedString(Resource.Attribute.FontPathDefault))
                        .SetFontAttrId(Resource.Attribute.fontPath)
                        .Build()))
                .Build());

            // Intializes current activity for easy access accross the app
            Xamarin.Essentials.Platform.Init(this);
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this);

            // Registered just before Start, so suspend and resume tracking begins here. The first
            // resume never raises Resumed because _suspended starts false.
            RegisterActivityLifecycleCallbacks(this);
            HandleAppConfig();
            CrossApplication.Start();
        }

        /// <summary>
        /// Hands the managed app configuration (the MDM's restrictions) to the app, which presets the login with it; read
        /// at the start and on each resume, so a configuration changed in the background is applied on return.
        /// </summary>
        private void HandleAppConfig()
        {
            var restrictions = ((global::Android.Content.RestrictionsManager)GetSystemService(RestrictionsService))?.ApplicationRestrictions;
            CrossApplication.HandleAppConfigData(AppConfigDataConverter.FromBundle(restrictions) ?? new DorvaLin.CrossApp.Core.Services.AppConfig.AppConfigData());
        }

        /// <summary>
        /// Handles the activation of activities after an activation service method have been invoked.
        /// This is used to direct the app to go to the correct activity, given the activation method and data has been set correctly.
        /// </summary>
        /// <param name="activationActivity">The activity that has received the activation intent.</param>
        /// <param name="invokeActivationFunc">The activation method that should be invoked.</param>
        public static async Task HandleActivationActivityAsync(ActivationActivityBase activationActivity, Func<IActivationService, Task> invokeActivationFunc = null)
        {
            // A null function skips activation, but the main screen is still shown and the
            // activity is still finished.
            if (invokeActivationFunc != null)
            {
                await invokeActivationFunc(Current.CrossApplication.Activation);
            }

            // This runs only after activation has completed, so the main activity starts with its
            // result in place.
            Current.DisplayAppActivityTask(activationActivity);

            //close current opened activity
            activationActivity.Finish();
        }

        /// <summary>
        /// Displays a task for the main activity.
        /// </summary>
        /// <param name="sourceActivity">The activity that performs the display.</param>
        private void DisplayAppActivityTask(AndroidX.AppCompat.App.AppCompatActivity sourceActivity)
        {
            var intent = new global::Android.Content.Intent(sourceActivity, typeof(DorvaLin.Android.Core.Activities.AppActivity));
            intent.SetAction(global::Android.Content.Intent.ActionMain);
            intent.AddCategory(global::Android.Content.Intent.CategoryLauncher);

            //start activity as a new task without animation
            intent.SetFlags(global::Android.Content.ActivityFlags.NewTask | global::Android.Content.ActivityFlags.NoAnimation);

            //check if app is already running and guards against a second launching instance, in that case just end the current activity
            bool appLaunched = sourceActivity.StartActivityIfNeeded(intent, 0);

            // Passing zero resources for both enter and exit removes the transition animation.
            if (appLaunched == true)
            {
                //turn off animation for this activity transition
                sourceActivity.OverridePendingTransition(0, 0);
            }
        }

        #region Events
        /// <summary>
        ///  Event that is raised when the application resumes execution after previously being in the background.
        /// </summary>
        public event EventHandler Resumed;
        /// <summary>
        /// Event that is raised when the application enters the background state.
        /// </summary>
        public event EventHandler Suspending;

        /// <summary>
        /// Notifies that the application has resumed its execution and runs any actions.
        /// </summary>
        private void NotifyResumed()
        {
            // A throwing handler is logged and swallowed, so the CrossApplication is still
            // notified.
            try
            {
                Resumed?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception exc)
            {
                _logger.Error("Failed invoking resume handler.", exc);
            }

            // Null-conditional because this can run before OnCreate assigns CrossApplication.
            CrossApplication?.NotifyResumed();
            if (CrossApplication != null)
            {
                HandleAppConfig();
            }
        }

        /// <summary>
        /// Notifies that the application is about to suspend its execution and runs any actions.
        /// </summary>
        private void NotifySuspending()
        {
            try
            {
                Suspending?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception exc)
            {
                _logger.Error("Failed invoking suspend handler.", exc);
            }

            CrossApplication?.NotifySuspending();
        }
        #endregion

        #region IActivityLifecycleCallbacks
        public void OnActivityCreated(global::Android.App.Activity activity, Bundle savedInstanceState)
        {
        }

        public void OnActivityStarted(global::Android.App.Activity activity)
        {
        }

        public void OnActivityResumed(global::Android.App.Activity activity)
        {
            // We're still running.
            _allActivitiesPaused = false;

            // Resumed is raised only after a suspend was recorded, so moving between activities
            // raises nothing.
            if (_suspended)
            {
                // Coming back from suspend.
                _suspended = false;

                NotifyResumed();
            }
        }

        public void OnActivitySaveInstanceState(global::Android.App.Activity activity, Bundle outState)
        {
        }

        /// <summary>
        /// Pausing is not the same as suspending: when one activity hands over to another, the next
        /// one resumes after this pause. The check is posted to the main looper and relies on that
        /// resume running first and clearing the flag. Only if no activity has resumed by then is
        /// the app treated as suspended.
        /// </summary>
        public void OnActivityPaused(global::Android.App.Activity activity)
        {
            // By default, assume that all activities are paused.
            _allActivitiesPaused = true;

            // We post the look for resumed activities in the main thread queue
            // so resumed activities can be added to manager.
            this.MainLooper.PostAction(() =>
            {
                // All activities are down. Assume we're suspending now.
                if (_allActivitiesPaused)
                {
                    _suspended = true;

                    NotifySuspending();
                }
            });
        }

        public void OnActivityStopped(global::Android.App.Activity activity)
        {
        }

        public void OnActivityDestroyed(global::Android.App.Activity activity)
        {
        }
        #endregion
        #region Helper methods
        private void RegisterUnhandledExceptionHandler()
        {
            // ExceptionObject is not always an Exception; an object of another type is passed on
            // as null.
            AppDomain.CurrentDomain.UnhandledException += (_, args) => OnUnhandledException(args.ExceptionObject as Exception);
            // Raised when a faulted task that nobody observed is collected.
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (_, args) => OnUnhandledException(args.Exception);
            // Covers exceptions that reach the Java side of the Android runtime.
            global::Android.Runtime.AndroidEnvironment.UnhandledExceptionRaiser += (_, args) => OnUnhandledException(args.Exception);
        }

        void OnUnhandledException(System.Exception exception)
        {
            // Logging must never throw from an unhandled-exception handler, so any failure here is
            // swallowed. Flush writes out the entry before the process may end.
            try
            {
                LogManager.Get("UnhandledException").Error("An unhandled exception occured", exception);
                LogManager.Flush();
            }
            catch { }
        }
        #endregion
    }

    /// <summary>
    /// MVX logger that forwards to System.Diagnostics.Debug
    /// </summary>
    public class DebugLogger : IMvxTrace
    {
        public void Trace(MvxTraceLevel level, string tag, Func<string> message)
        {
            //do nothing
        }

        public void Trace(MvxTraceLevel level, string tag, string message)
        {
            //do nothing
        }

        public void Trace(MvxTraceLevel level, string tag, string message, params object[] args)
        {
            try
            {
                System.Diagnostics.Debug.WriteLine(string.Format(message, args));
            }
            catch (FormatException)
            {
                // The original message is passed as an argument, not as the format, so this
                // fallback cannot raise FormatException again and recurse.
                Trace(MvxTraceLevel.Error, tag, "Exception during trace of {0} {1}", level, message);
            }
        }
    }

    /// <summary>
    /// References members that are only used through bindings so the linker keeps them.
    /// </summary>
    public class LinkerPleaseInclude
    {
        /// <summary>
        /// Each handler writes back to the member it reads, so both the getter and the setter are
        /// referenced.
        /// </summary>
        public void Include(Button button)
        {
            button.Click += (object sender, EventArgs e) => {
                button.Text = button.Text + "";
            };
        }

        public void Include(CheckBox checkBox)
        {
            checkBox.CheckedChange += (object sender, CompoundButton.CheckedChangeEventArgs args) => {
                checkBox.Checked = !checkBox.Checked;
            };
        }

        public void Include(Switch @switch)
        {
            @switch.CheckedChange += (object sender, CompoundButton.CheckedChangeEventArgs args) => {
                @switch.Checked = !@switch.Checked;
            };
        }

        public void Include(View view)
        {
            view.Click += (s, e) => {
                view.ContentDescription = view.ContentDescription + "";
            };
        }

        public void Include(TextView text)
        {
            text.TextChanged += (object sender, TextChangedEventArgs args) => {
                text.Text = text.Text + "";
            };
            text.Hint = text.Hint + "";
        }

        public void Include(CheckedTextView text)
        {
            text.TextChanged += (object sender, TextChangedEventArgs args) => {
                text.Text = text.Text + "";
            };
            text.Hint = text.Hint + "";
        }

        public void Include(CompoundButton cb)
        {
            cb.CheckedChange += (object sender, CompoundButton.CheckedChangeEventArgs args) => {
                cb.Checked = !cb.Checked;
            };
        }

        public void Include(SeekBar sb)
        {
            sb.ProgressChanged += (object sender, SeekBar.ProgressChangedEventArgs args) => {
                sb.Progress = sb.Progress + 1;
            };
        }

        public void Include(global::Android.App.Activity act)
        {
            act.Title = act.Title + "";
        }

        public void Include(System.Collections.Specialized.INotifyCollectionChanged changed)
        {
            changed.CollectionChanged += (object s, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => {
                string.Format("{0}{1}{2}{3}{4}", new object[] {
                    e.Action,
                    e.NewItems,
                    e.NewStartingIndex,
                    e.OldItems,
                    e.OldStartingIndex
                });
            };
        }

        public void Include(System.Windows.Input.ICommand command)
        {
            command.CanExecuteChanged += (object s, System.EventArgs e) => {
                if (command.CanExecute(null))
                    command.Execute(null);
            };
        }

        public void Include(Cirrious.CrossCore.IoC.MvxPropertyInjector injector)
        {
            // Constructing an instance keeps the parameterless constructor.
            injector = new Cirrious.CrossCore.IoC.MvxPropertyInjector();
        }

        public void Include(System.ComponentModel.INotifyPropertyChanged changed)
        {
            changed.PropertyChanged += (object sender, System.ComponentModel.PropertyChangedEventArgs e) => {
                _ = e.PropertyName;
            };
        }

        public void Include(NumberPicker numberPicker)
        {
            // Setting both values keeps the MinValue and MaxValue setters.
            numberPicker.MinValue = 0;
            numberPicker.MaxValue = 0;
        }

    }
}
