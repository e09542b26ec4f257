/*
 * Serves as the Android application base class: it starts the shared CrossApp layer, registers the
 * platform implementations of core services in the IoC container, sets up MvvmCross with custom
 * bindings and value converters, sets up font inflation and Xamarin.Essentials, and logs unhandled
 * exceptions. OnCreate fixes the order: lifecycle callbacks first, then
 * CrossApp.RegisterComponents, then MvvmCross, fonts, Essentials and finally the exception hooks.
 * The activity lifecycle callbacks track whether any activity is in the foreground and pause or
 * resume the global listeners collected during RegisterComponents. Subclasses supply the product
 * assembly and product-specific registrations, and CrossApp must already be set when OnCreate
 * runs, because OnCreate calls into it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using VelreRa.Logging;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Droid;
using Cirrious.CrossCore.IoC;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.Droid;
using Cirrious.MvvmCross.Binding.Droid.Target;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Plugin.CurrentActivity;
using Plugin.Media;
using DorvaLin.Android.Core.Converters;
using DorvaLin.Android.Core.Platform;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget.Internal;
using DorvaLin.Android.Core.WebApp;
using DorvaLin.Core.CrossApplication;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Service.CrashReporting;
using DorvaLin.Core.DSL.ViewModel.Service.FileOpening;
using DorvaLin.Core.DSL.ViewModel.Service.ImageScaling;
using DorvaLin.Core.DSL.ViewModel.Service.SecureCredentialsStorage;
using LorleRix.Backend.Interface;
using LorleRix.Backend.Interface.Environment;
using LorleRix.Backend.Interface.Http;
using LorleRix.Backend.Interface.Http.Interfaces;
using DorvaLin.Core.Framework.WebApp.Styling;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Feature.DataProvider;
using DorvaLin.Core.DSL.ViewModel.Service.Fingerprint;
using AndroidX.Fragment.App;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Feature.DataProvider.Platforms;
using DorvaLin.Core.DSL.ViewModel.Login;
using DorvaLin.Core.DSL.ViewModel.Widget.Document;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Android.Core.RadialMenu.Binding;
using DorvaLin.Scripting;
using DorvaLin.Core.Framework.Scripting;
using Inflationx.Calligraphy;
using Inflationx.ViewPump;
using View = Android.Views.View;

namespace DorvaLin.Android.Core
{
    /// <summary>
    /// Abstract Android Application that is also the MvvmCross Android globals object and its own
    /// activity lifecycle listener, so one instance receives every activity's lifecycle events.
    /// </summary>
    public abstract class XApplication : Application, IPlatformApp, IMvxAndroidGlobals,
        Application.IActivityLifecycleCallbacks
    {
        public abstract Assembly ProductAssembly { get; }

        /// <summary>
        /// Request code for the camera permission used by QR code scanning; a permission result
        /// carrying this value belongs to that request.
        /// </summary>
        public const int PERMISSION_REQUEST_CAMERA_FOR_QR_CODE = 1;

        /// <summary>
        /// Invoked near the end of RegisterComponents, after all core registrations and before
        /// RegisterSystemServices.
        /// </summary>
        protected abstract void RegisterProductSpecificComponents();
        
        /// <summary>
        /// Must be assigned before OnCreate runs, since OnCreate calls CrossApp.RegisterComponents
        /// without a null check.
        /// </summary>
        public CrossApp CrossApp { get; protected set; }
        
        /// <summary>
        /// Set true on every activity resume and false on every pause; the deferred check in
        /// CheckApplicationStateOnActivityPause reads it to tell a switch between activities apart
        /// from the whole app leaving the foreground.
        /// </summary>
        private bool _anyActivityResumed = false;
        /// <summary>
        /// Whether the global listeners are currently resumed; it starts false, so the first
        /// activity resume resumes them, and it keeps repeated pause or resume calls from reaching
        /// the listeners twice.
        /// </summary>
        private bool _listenersActive = false;

        /// <summary>
        /// Core assembly and platform implementation types exposed to the shared layer.
        /// </summary>
        public Assembly CoreAssembly => typeof(XApplication).Assembly;
        public Type StorageProviderType => typeof(StorageProvider);
        public Type PlatformLogManagerType => typeof(PlatformLogManager);
        public Type HttpExecutorFactoryType => typeof(LorleRix.Backend.Interface.Http.ModernHttpExecutorFactory);

        /// <summary>
        /// Listeners paused and resumed together with the app's foreground state; in the code
        /// shown, only the device info provider is added, in RegisterComponents.
        /// </summary>
        private readonly IList<IGlobalListener> _globalListeners = new List<IGlobalListener>();

        /// <summary>
        /// JNI constructor through which the Android runtime creates the managed peer of the Java
        /// application object.
        /// </summary>
        protected XApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
        
        public override void OnCreate()
        {
            base.OnCreate();
            // Registered before any activity exists, so the first OnActivityResumed already
            // reaches this instance and resumes the listeners.
            RegisterActivityLifecycleCallbacks(this);
            // Shared-layer registration runs before MvvmCross is set up.
            CrossApp.RegisterComponents();
            MvxInitialize();

            // Installs the Calligraphy interceptor in ViewPump: views use the default font path
            // read from the theme attribute FontPathDefault, and a layout can set the fontPath
            // attribute on a view to choose another font.
            ViewPump.Init(
                ViewPump
                    .InvokeBuilder()
                    .AddInterceptor(new CalligraphyInterceptor(
                        new CalligraphyConfig.Builder()
                            .SetDefaultFontPath(this.GetThemedString(Core.Resource.Attribute.FontPathDefault))
                            .SetFontAttrId(Core.Resource.Attribute.fontPath)
                            .Build()
                    ))
                    .Build());

            Xamarin.Essentials.Platform.Init(this);

            // Hooked up last, so an exception thrown by an earlier step of OnCreate is not logged
            // through these handlers.
            RegisterToUnhandledExceptionEvents();
        }

        /// <summary>
        /// Android documents OnTerminate as called only in emulated environments, so on devices the
        /// callbacks are not unregistered here.
        /// </summary>
        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        /// <summary>
        /// Lazy registrations are constructed when first resolved, while the device info provider
        /// is built eagerly because one instance serves three interfaces and also has to join the
        /// global listener list.
        /// </summary>
        public void RegisterComponents()
        {
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.SettingStorage.ISettingStorage, SharedPreferencesStorage>();
            // One object is registered as device info, network state and server reachability
            // provider, so all three interfaces resolve to the same instance.
            var deviceInfo = IOC.Construct<DeviceInfoProvider>();
            IOC.RegisterSingleton<IDeviceInfoProvider>(deviceInfo);
            IOC.RegisterSingleton<INetworkStateProvider>(deviceInfo);
            IOC.RegisterSingleton<IServerReachabilityObserver>(deviceInfo);
            _globalListeners.Add(deviceInfo);
            
            IOC.RegisterSingletonLazy<DorvaLin.Core.Base.Feature.DataProvider.DeviceCapabilities.IDeviceCapabilityProvider, DeviceCapabilityProvider>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Common.Threading.IMainThreadDispatcher, MainThreadDispatcher>();
            IOC.RegisterSingletonLazy<DorvaLin.Android.Core.Views.IWidgetViewFactory, WidgetViewFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Android.Core.Views.IWidgetViewCache, WidgetViewCache>();
            // We need to provide the context explicitly, because the WindowManager service is by design only available on Activity level, not on Application or Service level.
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Layout.IWindowManager, WindowManager, Context>(() => Application.Context);
            // IWindowViewManager is registered as a mapping, so it resolves through the
            // IWindowManager registration above.
            IOC.RegisterMapping<DorvaLin.Core.Framework.Layout.IWindowViewManager, DorvaLin.Core.Framework.Layout.IWindowManager>();

            IOC.RegisterSingletonLazy<IDialogManager, DialogManager>();
            IOC.RegisterSingletonLazy<ICrossFilePicker, FilePicker>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Resource.IIconNameRepository, DorvaLin.Core.DSL.ViewModel.Resource.IconNameRepository>();
            IOC.RegisterSingletonLazy<IMessagingService, MessagingService>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Service.PhoneCall.IPhoneCallService, PhoneCallService>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Base.Interface.IDeviceDependentSizeCalculator, DeviceDependentSizeCalculator>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Base.Interface.IResolutionDependentIconNameProvider, ResolutionDependentIconNameProvider>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Drawing.Interface.ICrossImageFactory, CrossImageFactory>();
            // IResourceImageFactory resolves through the ICrossImageFactory registration rather
            // than through a separate instance.
            IOC.RegisterMapping<DorvaLin.Core.DSL.ViewModel.Resource.IResourceImageFactory, DorvaLin.Core.Drawing.Interface.ICrossImageFactory>();
            IOC.RegisterSingletonLazy<IMapService, MapService>();
            IOC.RegisterSingletonLazy<IProductKeyProvider, ProductKeyProvider>();
            IOC.RegisterSingletonLazy<ICertificateManager, CertificateManager>();
            IOC.RegisterSingletonLazy<IScriptFactory, ScriptFactory>();
            IOC.RegisterSingletonLazy<IPlatformProvider, PlatformProvider>();
            IOC.RegisterSingletonLazy<IFingerprintService, Fingerprintservice>();
            IOC.RegisterSingletonLazy<ICrashHandler, HockeyAppCrashHandler>();
            IOC.RegisterSingletonLazy<ISecureCredentialsStorageService, SecureCredentialsStorageService>();
            IOC.RegisterSingletonLazy<IImageScalingService, ImageScalingService>();
            // Checked once at registration: with Google Play services available the fused location
            // provider is used, otherwise the plain GeoLocationService, and the choice stays fixed
            // for the process.
            if (IsGooglePlayServicesInstalled())
            {
                IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Service.IGeoLocationService, FusedLocationProviderService>();
            }
            else
            {
                IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Service.IGeoLocationService, GeoLocationService>();
            }

            IOC.RegisterSingletonLazy<IWebViewCertificateManager, WebViewCertificateManager>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.LocalFileStorage.Document.Strategy.IDocumentCheckoutStorageStrategy, DorvaLin.Core.Storage.LocalFileStorage.Document.Strategy.InternalFolderDocumentCheckoutStorageStrategy>();
            IOC.RegisterSingletonLazy<IDocumentFileEditStrategy, UnchangedFilePickingDocumentFileEditStrategy>();
            IOC.RegisterSingletonLazy<IServerRedirectHandler, ServerRedirectHandler>();

            IOC.RegisterSingletonLazy<IWebAppStyleProvider, WebAppStyleProvider>();
            // The factory passes this application as the constructor argument of QrCodeService.
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Service.IQrCodeService, QrCodeService, Application>(() => this);

            // Product registrations run after every core registration above, and system services
            // come last.
            RegisterProductSpecificComponents();
            RegisterSystemServices();
        }

        /// <summary>
        /// Returns true only when the query result is ConnectionResult.Success; any other result,
        /// such as services missing, disabled or needing an update, counts as not installed.
        /// </summary>
        private bool IsGooglePlayServicesInstalled()
        {
            var queryResult = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            return queryResult == ConnectionResult.Success;
        }

        private void RegisterSystemServices()
        {
            // SystemServices is constructed and given the media plugin before it is registered, so
            // every resolver gets the already initialized instance.
            var systemservices = IOC.Construct<SystemServices>();
            systemservices.InitializeMedia(CrossMedia.Current);
            IOC.RegisterSingleton<ISystemServices>(systemservices);
        }

        #region IPlatformApp methods

        /// <summary>
        /// Both point at this core assembly and namespace, not at ProductAssembly.
        /// </summary>
        public string ExecutableNamespace => "DorvaLin.Android.Core";
        public Assembly ExecutableAssembly => typeof(XApplication).Assembly;

        #endregion

        #region IActivityLifecycleCallbacks methods
        public void OnActivityCreated(global::Android.App.Activity activity, global::Android.OS.Bundle savedInstanceState)
        {
            
        }

        public void OnActivityDestroyed(global::Android.App.Activity activity)
        {
            
        }

        public void OnActivityPaused(global::Android.App.Activity activity)
        {
            // Pausing does not stop listeners right away; see
            // CheckApplicationStateOnActivityPause.
            CheckApplicationStateOnActivityPause();
        }

        public void OnActivityResumed(global::Android.App.Activity activity)
        {
            // The current activity is updated on start and again on resume, so the plugin tracks
            // the activity that most recently came to the front.
            CrossCurrentActivity.Current.Activity = activity;
            CheckApplicationStateOnActivityResume();
        }

        public void OnActivitySaveInstanceState(global::Android.App.Activity activity, global::Android.OS.Bundle outState)
        {
            
        }

        public void OnActivityStarted(global::Android.App.Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(global::Android.App.Activity activity)
        {
            
        }
        #endregion

        #region Application visibility
        /// <summary>
        /// When one activity replaces another, the old one pauses before the new one resumes.
        /// Posting the check to the main looper defers it to a later main-thread message, so if
        /// another activity's resume has set the flag by then, the listeners stay active; only when
        /// no resume happened in between are they paused.
        /// </summary>
        private void CheckApplicationStateOnActivityPause()
        {
            _anyActivityResumed = false;
            // The closure reads the field when the message runs, not its value at posting time.
            Looper.MainLooper.PostAction(() =>
            {
                if (!_anyActivityResumed)
                {
                    PauseGlobalListeners();
                }
            }
            );
        }

        private void CheckApplicationStateOnActivityResume()
        {
            _anyActivityResumed = true;
            ResumeGlobalListeners();
        }

        /// <summary>
        /// Pauses every listener once and clears the flag; a second call while already paused
        /// returns without touching the listeners.
        /// </summary>
        protected virtual void PauseGlobalListeners()
        {
            if (!_listenersActive)
            {
                return;
            }

            foreach (var globalListener in _globalListeners)
            {
                globalListener.Pause();
            }

            _listenersActive = false;
        }

        /// <summary>
        /// Mirror of PauseGlobalListeners: resumes every listener once and sets the flag, so
        /// resuming on each activity resume does not call Resume repeatedly.
        /// </summary>
        protected virtual void ResumeGlobalListeners()
        {
            if (_listenersActive)
            {
                return;
            }

            foreach (var globalListener in _globalListeners)
            {
                globalListener.Resume();
            }

            _listenersActive = true;
        }
        #endregion
        
        /// <summary>
        /// Returns at once if an MvvmCross IoC provider singleton already exists, so the container,
        /// trace and bindings are set up at most once.
        /// </summary>
        void MvxInitialize()
        {
            if (MvxSingleton<IMvxIoCProvider>.Instance != null)
                return;

            MvxSimpleIoCContainer.Initialize();

            // Registers this application as the Android globals object that MvvmCross Android
            // components resolve.
            Mvx.RegisterSingleton<IMvxAndroidGlobals>(this);

            // The trace is registered and initialized before the binding builder runs.
            Mvx.RegisterSingleton<IMvxTrace>(new DebugLogger());
            MvxTrace.Initialize();
            // Runs the custom builder, whose overrides below add the app's target bindings,
            // default binding names and value converters.
            new XBindingBuilder().DoRegistration();
        }

        /// <summary>
        /// Three sources are covered: exceptions reaching the AppDomain, faulted tasks whose
        /// exception was never observed, and exceptions raised through the Android runtime; all of
        /// them go to the same logging method.
        /// </summary>
        void RegisterToUnhandledExceptionEvents()
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                // ExceptionObject is typed as object; a value that is not an Exception becomes
                // null through the as cast and is logged without an exception.
                OnUnhandledException(args.ExceptionObject as Exception);
            };

            TaskScheduler.UnobservedTaskException += (sender, args) =>
            {
                OnUnhandledException(args.Exception);
            };

            AndroidEnvironment.UnhandledExceptionRaiser += (sender, args) =>
            {
                OnUnhandledException(args.Exception);
            };
        }
        
        /// <summary>
        /// Any failure while logging is swallowed, so the handler cannot throw a second exception
        /// from inside the crash path.
        /// </summary>
        private void OnUnhandledException(Exception exception)
        {
            try
            {
                LogManager.Get("UnhandledException").Error("An unhandled exception occured", exception);
                // Flushes right away, since the process may end soon after an unhandled exception.
                LogManager.Flush();
            }
            catch
            {
            }
        }

        // C U S T O M   B I N D I N G S

        #region TargetBindings

        private class XBindingBuilder : MvxBindingBuilder
        {
            /// <summary>
            /// The base registrations run first; everything below is registered after them under
            /// the same registry.
            /// </summary>
            protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
            {
                base.FillTargetFactories(registry);

                // Own default properties
                registry.RegisterCustomBindingFactory<View>("Click", view => new MvxViewClickBinding(view));
                // Click and Text factories are registered on the base View and TextView types, so
                // subclasses such as Button and EditText get them too.
                registry.RegisterCustomBindingFactory<TextView>("Text", textView => new MvxTextViewTextTargetBinding(textView));

                // Standard properties
                registry.RegisterPropertyInfoBindingFactory(typeof(MvxAutoCompleteTextViewSelectedObjectTargetBinding), typeof(AutoCompleteTextView), "SelectedObject");
                // These bind by property info: the named property on the given widget type is
                // bound through the listed binding class.
                registry.RegisterPropertyInfoBindingFactory(typeof(MvxCompoundButtonCheckedTargetBinding), typeof(CompoundButton), "Checked");
                registry.RegisterPropertyInfoBindingFactory(typeof(MvxSeekBarProgressTargetBinding), typeof(SeekBar), "Progress");

                // Android bindings
                registry.RegisterCustomBindingFactory<View>("Visible", (view) => new MvxViewVisibleBinding(view));
                // SelectedItem below is registered for several view types; the factory used
                // depends on the type of the target view.
                registry.RegisterCustomBindingFactory<View>("Hidden", (view) => new MvxViewHiddenBinding(view));
                registry.RegisterCustomBindingFactory<ImageView>("Bitmap", (imageView) => new MvxImageViewBitmapTargetBinding(imageView));
                registry.RegisterCustomBindingFactory<ImageView>("DrawableId", (imageView) => new MvxImageViewDrawableTargetBinding(imageView));
                registry.RegisterCustomBindingFactory<MvxSpinner>("SelectedItem", (spinner) => new MvxSpinnerSelectedItemBinding(spinner));
                registry.RegisterCustomBindingFactory<AdapterView>("SelectedItemPosition", (adapterView) => new MvxAdapterViewSelectedItemPositionTargetBinding(adapterView));
                registry.RegisterCustomBindingFactory<MvxListView>("SelectedItem", (adapterView) => new MvxListViewSelectedItemTargetBinding(adapterView));
                registry.RegisterCustomBindingFactory<MvxExpandableListView>("SelectedItem", (adapterView) => new MvxExpandableListViewSelectedItemTargetBinding(adapterView));
                registry.RegisterCustomBindingFactory<View>("LongClick", (view) => new MvxViewLongClickBinding(view));
                registry.RegisterCustomBindingFactory<MvxRadioGroup>("SelectedItem", (radioGroup) => new MvxRadioGroupSelectedItemBinding(radioGroup));

                // custom bindings
                registry.RegisterCustomBindingFactory<SearchEditText>("Search", (e) => new BindingSearchEditTextSearchTargetBinding(e));
                // App-specific bindings: the string is the property name written in binding
                // expressions and the generic argument is the view type it applies to.
                registry.RegisterCustomBindingFactory<View>("BackgroundColor", (e) => new ViewBackgroundColorTargetBinding(e));
                registry.RegisterCustomBindingFactory<TextView>("TextColor", (e) => new TextViewColorTargetBinding(e));
                registry.RegisterCustomBindingFactory<TextView>("TextUnderline", (e) => new TextViewUnderlineTargetBinding(e));
                registry.RegisterCustomBindingFactory<SelectableMassDataListView>("SelectedMassDataItem", (e) => new SelectedMassDataItemTargetBinding(e));
                registry.RegisterCustomBindingFactory<DatePickerView>("SelectedDate", (e) => new DatePickerSelectedDateTargetBinding(e));
                registry.RegisterCustomBindingFactory<TimePickerView>("SelectedTime", (e) => new TimePickerSelectedTimeTargetBinding(e));
                registry.RegisterCustomBindingFactory<ImageView>("CrossImage", (e) => new CrossImageTargetBinding(e));
                registry.RegisterCustomBindingFactory<ImageView>("DrawableName", (e) => new ImageViewDrawableNameTargetBinding(e));
                registry.RegisterCustomBindingFactory<TextView>("TranslationText", (e) => new TranslationPropertyTargetBinding(e));
                registry.RegisterCustomBindingFactory<NumberPicker>("NumberPickerValue", (e) => new NumberPickerBinding(e));
                registry.RegisterCustomBindingFactory<View>("FocusGained", (e) => new FocusGainedTargetBinding(e));
                registry.RegisterCustomBindingFactory<View>("FocusLost", (e) => new FocusLostTargetBinding(e));
                registry.RegisterCustomBindingFactory<View>("SeekBarStartTracking", (e) => new SeekBarStartTrackingTargetBinding(e));
                registry.RegisterCustomBindingFactory<View>("SeekBarStopTracking", (e) => new SeekBarStopTrackingTargetBinding(e));
                // PagingList and ListScrollHandler apply only to ListView, while the RecyclerView
                // equivalent is registered separately below.
                registry.RegisterCustomBindingFactory<ListView>("PagingList", (e) => new PagingListTargetBinding(e));
                registry.RegisterCustomBindingFactory<ListView>("ListScrollHandler", (e) => new ListScrollHandlerNotifierTargetBinding(e));
                registry.RegisterCustomBindingFactory<AndroidX.RecyclerView.Widget.RecyclerView>("RecyclerViewScrollHandler", (e) => new RecyclerViewScrollHandlerNotifierTargetBinding(e));
                registry.RegisterCustomBindingFactory<View>("ContentDescription", (e) => new ContentDescriptionConditionalBinding(e));
                registry.RegisterCustomBindingFactory<View>("TagViewCreator", (e) => new StringListIntoTagViewTargetBinding(e));
                registry.RegisterCustomBindingFactory<EditText>("EmptyStringPropagate", (e) => new EmptyStringPropagatingTargetBinding(e));
				registry.RegisterCustomBindingFactory<TextView>("ShowDropDownImage", (e) => new TextViewShowDropDownImageTargetBinding(e));
				registry.RegisterCustomBindingFactory<TextView>("ValidatedString", (e) => new EditTextValidatedStringTargetBinding(e));
                registry.RegisterCustomBindingFactory<TextView>("FormattedText", (e) => new TextViewFormattedTextTargetBinding(e));
                // Radial menu bindings attach to any View, either on long tap or on a list.
                registry.RegisterCustomBindingFactory<View>("RadialMenuOnLongTap", (e) => new RadialMenuOnLongTapTargetBinding(e));
                registry.RegisterCustomBindingFactory<View>("RadialMenuOnList", (e) => new RadialMenuOnListTargetBinding(e));
			}

            /// <summary>
            /// Sets which property a binding targets when a binding expression names no target
            /// property, for example a Button binds Click and a SeekBar binds Progress.
            /// </summary>
            protected override void FillDefaultBindingNames(IMvxBindingNameRegistry registry)
            {
                base.FillDefaultBindingNames(registry);

                // AddOrOverwrite replaces any default name the base registered for the same type.
                registry.AddOrOverwrite(typeof(global::Android.Widget.Button), "Click");
                registry.AddOrOverwrite(typeof(global::Android.Widget.CheckBox), "Checked");
                registry.AddOrOverwrite(typeof(global::Android.Widget.TextView), "Text");
                registry.AddOrOverwrite(typeof(CompoundButton), "Checked");
                registry.AddOrOverwrite(typeof(SeekBar), "Progress");
            }

            /// <summary>
            /// Registers converters under the names that binding expressions use to reference them;
            /// AddOrOverwrite replaces a base converter registered under the same name.
            /// </summary>
            protected override void FillValueConverters(IMvxValueConverterRegistry registry)
            {
                base.FillValueConverters(registry);

                registry.AddOrOverwrite("BooleanNegation", new BooleanNegationValueConverter());
                registry.AddOrOverwrite("Visibility", new VisibilityValueConverter());
                registry.AddOrOverwrite("InvertedVisibility", new InvertedVisibilityValueConverter());
                registry.AddOrOverwrite("VisibilityString", new VisibilityStringValueConverter());
                registry.AddOrOverwrite("ImageToVisibility", new ImageToVisibilityValueConverter());
                // AndroidColor and Color use different converter types, so the name chosen in a
                // binding decides which conversion runs.
                registry.AddOrOverwrite("AndroidColor", new ColorConverter());
                registry.AddOrOverwrite("Color", new CrossColorToAndroidColorDrawableValueConverter());
                registry.AddOrOverwrite("KeyboardType", new KeyboardTypeValueConverter());
                registry.AddOrOverwrite("StringSuffix", new StringSuffixValueConverter());
                registry.AddOrOverwrite("BooleanChoiceMode", new KeepSelectionToChoiceModeConverter());
            }
        }
        #endregion
    }
}
