/*
 * Hosts the app's main window screen. It inflates one root layout, binds the navigation bar, the
 * tab strip and its own properties to the IWindow from the window manager, and reacts as those
 * values change. Tabs are shown through a view cache keyed by tab, and side buttons are rebuilt on
 * each change. Popups and the radial menu are shown whenever a non-null model arrives. The static
 * TopActivity and _hasAppMainStarted are shared with StartActivity and FinishActivity. The started
 * flag decides whether creation and resume report a first start or a return to the lifecycle and
 * window-view services.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq.Expressions;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using VelreRa.Extensions;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using DE.Zaldetor.Radialmenulib.RadialMenuView;
using DorvaLin.Android.Core.Platform;
using DorvaLin.Android.Core.RadialMenu;
using DorvaLin.Android.Core.Views;
using DorvaLin.Android.Core.Views.Layout;
using DorvaLin.Core.Base;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Service.Protocol;
using DorvaLin.Core.DSL.ViewModel.Widget.Settings;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Lifecycle;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.RadialMenu;

namespace DorvaLin.Android.Core.Activity
{
    /// <summary>
    /// These configuration changes are declared as handled, so rotation or resize does not recreate
    /// the activity. Android calls OnConfigurationChanged instead, which passes the new width on.
    /// SingleInstance keeps a single instance in its own task.
    /// </summary>
    [Activity(LaunchMode = LaunchMode.SingleInstance, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden
                               | ConfigChanges.Navigation | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : XActivityBase, IMvxBindingContextOwner
    {
        #region Private fields

        /// <summary>
        /// The services are resolved once per instance when the field initializers run; the
        /// null-forgiving operator means no null check is made here.
        /// </summary>
        private readonly IWindowManager _windowManager = IOC.Resolve<IWindowManager>()!;
        private readonly IWindowViewManager _windowViewManager = IOC.Resolve<IWindowViewManager>()!;
        private readonly IWidgetViewFactory _widgetViewFactory = IOC.Resolve<IWidgetViewFactory>()!;
        private readonly IApplicationLifecycleService _lifeCycleHandlerService = IOC.Resolve<IApplicationLifecycleService>()!;
        private readonly IGeoLocationService _geoLocationService = IOC.Resolve<IGeoLocationService>()!;

        private NotificationViewModel _notification;
        /// <summary>
        /// Static, so it outlives a single activity instance. It is false until the first OnResume,
        /// and StartActivity and FinishActivity reset it to false, so the next launch counts as a
        /// first start again.
        /// </summary>
        private static bool _hasAppMainStarted;

        #endregion

        #region Public members

        /// <summary>
        /// Set on each creation and cleared on destroy; the static helpers reach the running
        /// instance through it, and null means no instance exists.
        /// </summary>
        public static MainActivity? TopActivity { get; private set; }

        public IMvxBindingContext BindingContext { get; set; }

        #endregion

        #region Properties of parent view model

        private IWindow Window { get; set; }

        /// <summary>
        /// The getter reads the window's current tab, while the setter stores nothing and only
        /// makes the tab cache show that tab's view; the one-way binding to the window feeds the
        /// setter.
        /// </summary>
        public ITab CurrentTab
        {
            get => Window.CurrentTab;
            set => DisplayTab(value);
        }

        public NotificationViewModel Notification
        {
            get => _notification;
            set
            {
                _notification = value;
                DisplayNotification();
            }
        }

        private void DisplayNotification()
        {
            // With a non-null notification, the notification view gets the Window as its data
            // context; assigning null leaves the view unchanged.
            if (_notification != null)
            {
                FindViewById<NotificationView>(Resource.Id.notificationView).DataContext = Window;
            }
        }

        #endregion

        #region Activity lifecycle methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Custom Service initializing sets this Bundle onCreate if the App is recreated after its destruction
            if (savedInstanceState != null)
            {
                // The fragment keys are cleared before base.OnCreate, so the base call cannot
                // restore fragments from the saved bundle.
                RemoveFragmentState(savedInstanceState);
            }

            base.OnCreate(savedInstanceState);

            // Set before the window check, so even an instance that gives up below stays reachable
            // until OnDestroy.
            TopActivity = this;

            Window = _windowManager.Window;

            // A null window means the process came back without the state that built it. The
            // activity then closes the window view and returns with no content and no bindings, so
            // the setters below never run.
            if (Window == null)
            {
                SwitchToEntryActivityAfterApplicationRecreation();
                return;
            }

            // The content must be set before CreateBindings, whose FindViewById calls look up
            // views in it. The bindings' setters also use the containers and the tab cache, which
            // CreateRootView creates.
            SetContentView(CreateRootView());
            CreateBindings();

            // After the first start, a recreated activity only reports its width. On the very
            // first creation, the window view is reported as initialized together with the width.
            if (_hasAppMainStarted)
            {
                _windowViewManager.NotifyScreenWidthChanged(Resources.Configuration.ScreenWidthDp);
            }
            else
            {
                _windowViewManager.NotifyWindowViewInitialized(Resources.Configuration.ScreenWidthDp);
            }
        }

        protected override void OnDestroy()
        {
            TopActivity = null;
            BindingContext?.ClearAllBindings();
            // Assigning null unsubscribes OnTabsChanged from the window's collection, so that
            // collection no longer references this destroyed activity.
            Tabs = null;
            base.OnDestroy();
        }

        #endregion

        #region Views and bindings

        private View CreateRootView()
        {
            // Inflated with no parent; OnCreate then sets it as the activity content.
            var rootView = (ViewGroup) LayoutInflater.Inflate(Resource.Layout.Activity_Main, null);

            var tabContainer = rootView.FindViewById<ViewGroup>(Resource.Id.tabContainer);
            _leftSideButtonContainer = rootView.FindViewById<ViewGroup>(Resource.Id.navigationBarLeftButtonContainer);
            _rightSideButtonContainer = rootView.FindViewById<ViewGroup>(Resource.Id.navigationBarRightButtonContainer);

            // The cache creates a TabView per tab on demand through CreateTabView and places it
            // inside the tab container.
            _tabViewCache = new LayoutViewCache<ITab, TabView>(tabContainer, CreateTabView);

            // The overlay is appended as the root's last child.
            InitializeRadialMenu(rootView);

            return rootView;
        }

        private void CreateBindings()
        {
            var navigationBarView = FindViewById<RelativeLayout>(Resource.Id.navigationBar);
            var titleView = FindViewById<NavigationBarTitleView>(Resource.Id.navigationBarTitle);
            var tabStripView = FindViewById<TabStripView>(Resource.Id.tabStrip);

            // The window is the binding source for every binding in the set below.
            BindingContext = new MvxBindingContext(Window);
            var set = this.CreateBindingSet<MainActivity, IWindow>();
            // The colour value passes through the converter registered under "AndroidColor"; the
            // "Visibility" bindings further down likewise turn a bool into a view visibility.
            set.Bind(navigationBarView)
                .For("BackgroundColor")
                .To(vm => vm.NavigationBarBackgroundColor)
                .WithConversion("AndroidColor");

            set.Bind(titleView)
                .For(nameof(titleView.Text))
                .To(vm => vm.Title)
                .OneWay();

            set.Bind(titleView)
                .For(nameof(titleView.Click))
                .To(vm => vm.TitleTapCommand)
                .OneWay();

            set.Bind(titleView)
                .For(view => view.RightIcon)
                .To(vm => vm.TitleRightIcon)
                .OneWay();

            set.Bind(titleView)
                .For(view => view.RightIconVisible)
                .To(vm => vm.TitleRightIconVisible)
                .OneWay();

            set.Bind(titleView)
                .For(view => view.Visibility)
                .To(vm => vm.TitleVisible)
                .WithConversion("Visibility");

            set.Bind(tabStripView)
                .For(view => view.Visibility)
                .To(vm => vm.TabsVisible)
                .WithConversion("Visibility");

            set.Bind(tabStripView)
                .For(view => view.AddTabCommandItem)
                .To(vm => vm.AddTabCommandItem)
                .OneWay();

            set.Bind(tabStripView)
                .For(view => view.SwitchToTabCommand)
                .To(vm => vm.SwitchToTabCommand)
                .OneWay();

            set.Bind(tabStripView)
                .For(view => view.CloseTabCommand)
                .To(vm => vm.CloseTabCommand)
                .OneWay();

            set.Bind(tabStripView)
                .For(view => view.CanAddTab)
                .To(vm => vm.CanAddTab)
                .OneWay();

            set.Bind(tabStripView)
                .For(view => view.Tabs)
                .To(vm => vm.Tabs)
                .OneWay();

            // These bindings target this activity's own properties. Their setters rebuild buttons
            // or show the tab, notification, popup or radial menu, so applying them runs each
            // setter once with the window's current values.
            set.Bind(this)
                .For(activity => activity.LeftSideCommands)
                .To(window => window.LeftSideCommands)
                .OneWay();

            set.Bind(this)
                .For(activity => activity.RightSideCommands)
                .To(window => window.RightSideCommands)
                .OneWay();

            set.Bind(this)
                .For(activity => activity.Popup)
                .To(window => window.Popup)
                .OneWay();

            set.Bind(this)
                .For(activity => activity.CurrentTab)
                .To(wvm => wvm.CurrentTab)
                .OneWay();

            set.Bind(this)
                .For(activity => activity.Notification)
                .To(wvm => wvm.Notification)
                .OneWay();

            set.Bind(this)
                .For(activity => activity.Tabs)
                .To(vm => vm.Tabs)
                .OneWay();

            set.Bind(this)
                .For(activity => activity.RadialMenu)
                .To(vm => vm.RadialMenu)
                .OneWay();

            // No binding takes effect until Apply runs.
            set.Apply();
        }

        #endregion

        #region Activity events

        protected override void OnStart()
        {
            base.OnStart();
            // The same in/out animation pair is used by FinishActivity.
            OverridePendingTransition(Resource.Animation.in_anim, Resource.Animation.out_anim);
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Only the width in dp is forwarded; the other changed settings are handled by the
            // base call alone.
            _windowViewManager.NotifyScreenWidthChanged(newConfig.ScreenWidthDp);
        }

        public override void OnBackPressed()
        {
            // Null-safe because OnCreate may have returned without a window; in that case back
            // just finishes the activity.
            if (Window?.CanNavigateBack == true)
            {
                Window.NavigateBackCommand.Execute();
                HideRadialMenu();
            }
            else
            {
                Finish();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            HideRadialMenu();
            // Each pause hides the radial menu and reports the app as going to the background.
            _lifeCycleHandlerService.OnAppMainGetIntoBackground();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The first resume after a start only sets the flag; later resumes report the return
            // to the foreground.
            if (_hasAppMainStarted)
            {
                _lifeCycleHandlerService.OnAppMainGetIntoForeground();
            }
            
            _hasAppMainStarted = true;

            var iconResourceName = _windowManager?.Window?.CurrentTab?.AppIcon?.ImageResourceName;

            if (!string.IsNullOrEmpty(iconResourceName))
            {
                // When the current tab's app icon is one of the two settings icon names, the
                // settings view model is told it is in front again. RunSynchronous blocks until
                // that finishes.
                if (iconResourceName.Equals("in_app_settings") || iconResourceName.Equals("in_app_flat_settings"))
                {
                    SettingsViewModel.Instance?.OnSettingsGetIntoForeground().RunSynchronous();
                }
            }

            // Only reads the managed restrictions and logs whether they are empty and whether they
            // contain serverURL.
            HandleAppConfig();

        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            RemoveFragmentState(outState);
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            // Fix for a weird bug which randomly leads to a crash after application recreation
            // https://stackoverflow.com/questions/19739489/android-util-aandroidruntimeexception-performing-pause-of-activity#21034585
        }

        #endregion

        #region Utils

        /// <summary>
        /// Remove fragment state - this prevents possible FragmentManager exceptions
        /// https://stackoverflow.com/questions/10114324
        /// </summary>
        private void RemoveFragmentState(Bundle state)
        {
            // Both the platform and the support-library fragment keys are removed.
            state.Remove("android:fragments");
            state.Remove("android:support:fragments");
        }

        /// <summary>
        /// There are blocking methods calls on channel initialization (which happens asynchronously)
        /// If on ApplicationStart the application gets quickly killed, then the EntryActivity gets restarted after Application recreation
        /// All assets, static references to views and the Window object are gone so we need to handle switching to the entry activity
        /// </summary>
        private void SwitchToEntryActivityAfterApplicationRecreation()
        {
            // Closes the window view through the application context, since this activity has no
            // window of its own. OverridePendingTransition(0, 0) turns off the transition
            // animation.
            DorvaLin.Android.Core.Platform.WindowManager.CloseWindowView(Application.Context);
            OverridePendingTransition(0, 0);
        }

        public static void StartActivity(Context context)
        {
            // The reset makes the next OnCreate report initialization and the next OnResume skip
            // the foreground notice.
            _hasAppMainStarted = false;
            var appActivityIntent = new Intent(context, typeof(MainActivity));
            // NewTask lets this start from a context that is not an activity.
            appActivityIntent.SetFlags(ActivityFlags.NewTask);
            context.StartActivity(appActivityIntent);
        }

        public static void FinishActivity()
        {
            // Both calls do nothing when no instance exists; the flag is reset either way.
            TopActivity?.OverridePendingTransition(Resource.Animation.in_anim, Resource.Animation.out_anim);
            TopActivity?.Finish();
            _hasAppMainStarted = false;
        }

        #endregion

        #region Left and Right Side command buttons

        private ViewGroup _leftSideButtonContainer;
        private ViewGroup _rightSideButtonContainer;

        private IEnumerable<ICommandItem> _leftSideCommands;

        public IEnumerable<ICommandItem> LeftSideCommands
        {
            get => _leftSideCommands;
            set
            {
                _leftSideCommands = value;
                // The container comes from CreateRootView, so this setter must not run before the
                // root view exists.
                CommandsChanged(_leftSideButtonContainer, _leftSideCommands);
            }
        }
        private IEnumerable<ICommandItem> _rightSideCommands;

        public IEnumerable<ICommandItem> RightSideCommands
        {
            get => _rightSideCommands;
            set
            {
                _rightSideCommands = value;
                CommandsChanged(_rightSideButtonContainer, _rightSideCommands);
            }
        }

        private void CommandsChanged(ViewGroup commandButtonContainer, IEnumerable<ICommandItem> commands)
        {
            // All buttons are removed and one is added per item, in order. An empty sequence
            // leaves that side of the bar empty, and a null one throws when enumerated.
            commandButtonContainer.RemoveAllViews();

            foreach (var commandItem in commands)
            {
                commandButtonContainer.AddView(CreateCommandButton(commandButtonContainer, commandItem));
            }
        }

        private View CreateCommandButton(ViewGroup parentView, ICommandItem commandItem)
        {
            var commandButtonView =
                LayoutInflater.From(this)
                    .Inflate(Resource.Layout.AppComponent_NavigationBarButton, parentView, attachToRoot: false);

            // A layout root that is not a NavigationBarButtonView is returned as it is, without
            // bindings.
            if (!(commandButtonView is NavigationBarButtonView commandButton))
            {
                return commandButtonView;
            }

            commandButton.SetBindings(commandItem);
            return commandButton;
        }

        #endregion

        #region Tabs

        private ObservableCollection<ITab> _tabs;
        private LayoutViewCache<ITab, TabView> _tabViewCache;

        public ObservableCollection<ITab> Tabs
        {
            get => _tabs;
            set
            {
                // The handler is detached from the old collection before switching, so only the
                // current collection's changes reach the cache. Assigning the same collection
                // again still leaves exactly one subscription.
                if (_tabs != null)
                {
                    _tabs.CollectionChanged -= OnTabsChanged;
                }

                _tabs = value;
                if (_tabs != null)
                {
                    _tabs.CollectionChanged += OnTabsChanged;
                }
            }
        }

        private void DisplayTab(ITab tab)
        {
            _tabViewCache.DisplayViewModel(tab);
        }

        private TabView CreateTabView(ITab tab)
        {
            return new TabView(this, _widgetViewFactory, tab);
        }

        private void OnTabsChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            // The cache applies the collection's adds, removes and moves to its tab views.
            _tabViewCache.OnViewModelCollectionChanged(eventArgs);
        }

        #endregion

        #region Popup

        private PopupViewModel _popup;

        public PopupViewModel Popup
        {
            get => _popup;
            set
            {
                _popup = value;
                // Null only clears the field and does not close an open popup. Each non-null value
                // builds and shows a new PopupView for the current window.
                if (_popup != null)
                {
                    ShowPopup();
                }
            }
        }

        private void ShowPopup()
        {
            var popupView = new PopupView(this, _popup, _widgetViewFactory, _windowManager.Window);
            popupView.Show();
        }

        #endregion

        #region Access request locationresult

        /// <summary>
        /// The request code sent with location permission requests; results carrying it are routed
        /// to HandleActivateLocation.
        /// </summary>
        public const int ActivateLocation = 1;

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Other request codes get only the base handling.
            switch (requestCode)
            {
                case ActivateLocation:
                {
                    HandleActivateLocation(grantResults);
                    break;
                }
            }
        }

        /// <summary>
        /// Results are forwarded only when the location service is a FusedLocationProviderService;
        /// otherwise they are dropped.
        /// </summary>
        private void HandleActivateLocation(Permission[] grantResults)
        {
            (_geoLocationService as FusedLocationProviderService)?.SetRequestPermissionResult(grantResults);
        }

        #endregion

        #region Radial menu

        private RadialMenuOverlayView _radialMenuOverlayView;
        private RadialMenuViewModel _radialMenu;

        public RadialMenuViewModel RadialMenu
        {
            get => _radialMenu;
            set
            {
                _radialMenu = value;
                // A non-null model shows the overlay, and null hides it if it is visible.
                if (RadialMenu != null)
                {
                    ShowRadialMenu(RadialMenu);
                }
                else
                {
                    HideRadialMenu();
                }
            }
        }

        private void InitializeRadialMenu(ViewGroup rootView)
        {
            _radialMenuOverlayView = new RadialMenuOverlayView(this);
            // Keeps the view model in step with the overlay: OnRadialMenuDisappeared closes the
            // current menu model.
            _radialMenuOverlayView.RadialMenuDisappeared += OnRadialMenuDisappeared;
            rootView.AddView(_radialMenuOverlayView);
        }

        private void ShowRadialMenu(RadialMenuViewModel radialMenuViewModel)
        {
            // The task returned by ShowAsync is not awaited; Forget lets it run on its own.
            _radialMenuOverlayView?.ShowAsync(radialMenuViewModel).Forget();
        }

        private void HideRadialMenu()
        {
            // Hide is called only on a visible overlay, so calls from back, pause or a null
            // assignment do nothing when it is already hidden.
            if (_radialMenuOverlayView != null && _radialMenuOverlayView.IsVisible)
            {
                _radialMenuOverlayView.Hide();
            }
        }

        private void OnRadialMenuDisappeared(object sender, RadialMenuDisappearedEventArgs eventArgs)
        {
            // Closes the current view model once the overlay reports it has disappeared; if no
            // menu is set, nothing happens.
            RadialMenu?.Close();
        }

        #endregion

        #region AppConfig

        private void HandleAppConfig()
        {
            // A missing service or absent restrictions yields null, and the method returns early.
            Bundle bundle = ((RestrictionsManager) GetSystemService(Context.RestrictionsService))?.ApplicationRestrictions;
            if (bundle == null) return;

            global::Android.Util.Log.Info("appconfig", $"is empty: {bundle.IsEmpty}");

            if (bundle.ContainsKey("serverURL"))
            {
                global::Android.Util.Log.Info("appconfig", $"Contains key serverURL");
            }
        }

        #endregion
    }
}
