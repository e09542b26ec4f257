/*
 * Hosts the screen for one window view model and keeps its child views in step with it. Initialize
 * makes the window the binding context, binds the init command and bar colour, then runs the init
 * command on a worker task with the window size. Once that finishes it returns to the main thread
 * to look up child views, build the tab cache, add the radial menu overlay and apply the remaining
 * bindings. Bound setters then rebuild command buttons, switch tabs, show popups and show or hide
 * the radial menu. Measure and layout stack the navigation bar above the tab area, with the
 * notification and overlay drawn on top.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using VelreRa.Extensions;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Droid;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.BindingContext;
using static DorvaLin.Android.Core.Activities.AppActivity;
using DorvaLin.Android.Core.Platform;
using DorvaLin.Android.Core.RadialMenu;
using DorvaLin.Android.Core.RadialMenu.Controls;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Widget;
using DorvaLin.Core.Base;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.RadialMenu;

namespace DorvaLin.Android.Core.Views.Layout
{
    /// <summary>
    /// Gives the class a fixed Java name so layout XML can refer to it by that name.
    /// </summary>
    [Register("dorvaLin.android.core.views.layout.WindowView")]
    public class WindowView : BindingOwnerViewGroup
    {
        /// <summary>
        /// These view fields stay null until SetupViews runs, so every use before then has to
        /// handle null.
        /// </summary>
        private NotificationView _notificationView;
        private NotificationViewModel _notification;
        private ViewGroup _navigationBarView;
        private SystemBarsController _systemBarsController;
        private ViewGroup _leftSideButtonContainer;
        private ViewGroup _rightSideButtonContainer;
        private IEnumerable<ICommandItem> _leftSideCommands;
        private IEnumerable<ICommandItem> _rightSideCommands;
        private Color _navigationBarBackgroundColor;
        private ViewGroup _tabContainerView;
        private ITab _currentTab;
        private ObservableCollection<ITab> _tabs;
        /// <summary>
        /// Maps each tab view model to its TabView inside the tab container. It is created in
        /// SetupViews, and CurrentTab and tab collection changes depend on it.
        /// </summary>
        private LayoutViewCache<ITab, TabView> _tabViewCache;
        /// <summary>
        /// Resolved when the view is constructed and shared by every TabView and PopupView this
        /// view creates.
        /// </summary>
        private readonly IWidgetViewFactory _widgetViewFactory = IOC.Resolve<IWidgetViewFactory>();

        private PopupViewModel _popup;

        private RadialMenuOverlayView _radialMenuOverlayView;
        private RadialMenuViewModel _radialMenu;

        /// <summary>
        /// Used by the runtime when it wraps an existing Java instance. The other constructors
        /// serve code and layout inflation.
        /// </summary>
        public WindowView(IntPtr handle, JniHandleOwnership handleOwnership) : base(handle, handleOwnership)
        {
        }
        public WindowView(Context context) : base(context)
        {
        }

        public WindowView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WindowView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public ICommand<CrossSize> InitializeCommand { get; set; }

        /// <summary>
        /// Expects the view's children to be inflated already, because SetupViews looks them up by
        /// id.
        /// </summary>
        public void Initialize(IWindow window, Util.Size size, SystemBarsController systemBarsController)
        {
            BindingContext = new MvxBindingContext(window);
            // Stored before any binding is applied, so the first NavigationBarBackgroundColor
            // value can already reach the system bars.
            _systemBarsController = systemBarsController;

            // Only the init command and bar colour are bound here, so InitializeCommand has its
            // value before the task below reads it.
            CreateInitializationBindings();

            var crossSize = size.ToCrossSize(Context);

            Task.Run(() =>
            {
                // Runs off the UI thread. View lookup and the main bindings wait until Execute
                // returns, so the window is set up before its other properties are pushed into the
                // view.
                InitializeCommand?.Execute(crossSize);

                MainThreadDispatcher.InvokeStatic(() =>
                {
                    // SetupViews must come before CreateBindings, because the bound setters use
                    // the button containers and the tab cache it creates.
                    SetupViews();
                    CreateBindings();
                });
            });
        }

        private void SetupViews()
        {
            _tabContainerView = FindViewById<ViewGroup>(Resource.Id.tabContainer);
            _leftSideButtonContainer = FindViewById<ViewGroup>(Resource.Id.navigationBarLeftButtonContainer);
            _rightSideButtonContainer = FindViewById<ViewGroup>(Resource.Id.navigationBarRightButtonContainer);

            _navigationBarView = FindViewById<ViewGroup>(Resource.Id.navigationBarContainer);

            _notificationView = FindViewById<NotificationView>(Resource.Id.notificationView);

            // CreateTabView is passed as the factory, so the cache builds a TabView only for a tab
            // it has not seen yet.
            _tabViewCache = new LayoutViewCache<ITab, TabView>(_tabContainerView, CreateTabView);

            // The overlay is added last, so it is the topmost child and covers the whole window.
            InitializeRadialMenu();
        }

        private void CreateInitializationBindings()
        {
            var bindingSet = this.CreateBindingSet<WindowView, IWindow>();

            bindingSet.Bind(this).For(view => view.InitializeCommand).To(vm => vm.InitializeCommand).OneWay();
            // The AndroidColor converter turns the view model's colour into an Android Color
            // before the setter runs.
            bindingSet.Bind(this).For(view => view.NavigationBarBackgroundColor).To(vm => vm.NavigationBarBackgroundColor).WithConversion("AndroidColor");

            bindingSet.Apply();
        }
        private void CreateBindings()
        {
            var navigationBarTitle = FindViewById<NavigationBarTitleView>(Resource.Id.navigationBarTitle);

            var tabStrip = FindViewById<TabStripView>(Resource.Id.tabStrip);

            var bindingSet = this.CreateBindingSet<WindowView, IWindow>();

            bindingSet.Bind(navigationBarTitle).For("Text").To(vm => vm.Title).OneWay();
            bindingSet.Bind(navigationBarTitle).For("Click").To(vm => vm.TitleTapCommand).OneWay();
            bindingSet.Bind(navigationBarTitle).For(view => view.RightIcon).To(vm => vm.TitleRightIcon).OneWay();
            bindingSet.Bind(navigationBarTitle).For(view => view.RightIconVisible).To(vm => vm.TitleRightIconVisible).OneWay();
            // The Visibility converter maps the view model's visibility flag to an Android view
            // visibility value.
            bindingSet.Bind(navigationBarTitle).For(view => view.Visibility).To(vm => vm.TitleVisible).WithConversion("Visibility");

            bindingSet.Bind(tabStrip).For(view => view.Visibility).To(vm => vm.TabsVisible).WithConversion("Visibility");
            bindingSet.Bind(tabStrip).For(view => view.AddTabCommandItem).To(vm => vm.AddTabCommandItem).OneWay();
            bindingSet.Bind(tabStrip).For(view => view.SwitchToTabCommand).To(vm => vm.SwitchToTabCommand).OneWay();
            bindingSet.Bind(tabStrip).For(view => view.CloseTabCommand).To(vm => vm.CloseTabCommand).OneWay();
            bindingSet.Bind(tabStrip).For(view => view.CanAddTab).To(vm => vm.CanAddTab).OneWay();
            bindingSet.Bind(tabStrip).For(view => view.Tabs).To(vm => vm.Tabs).OneWay();

            bindingSet.Bind(this).For(view => view.SetSizeCommand).To(window => window.SetSizeCommand).OneWay();
            bindingSet.Bind(this).For(view => view.LeftSideCommands).To(window => window.LeftSideCommands).OneWay();
            bindingSet.Bind(this).For(view => view.RightSideCommands).To(window => window.RightSideCommands).OneWay();
            bindingSet.Bind(this).For(view => view.Popup).To(window => window.Popup).OneWay();
            // CurrentTab is bound after the view fields and the tab cache exist, so its setter can
            // display the tab at once.
            bindingSet.Bind(this).For(view => view.CurrentTab).To(wvm => wvm.CurrentTab).OneWay();
            bindingSet.Bind(this).For(view => view.Notification).To(wvm => wvm.Notification).OneWay();
            bindingSet.Bind(this).For(view => view.Tabs).To(vm => vm.Tabs).OneWay();
            bindingSet.Bind(this).For(view => view.RadialMenu).To(vm => vm.RadialMenu).OneWay();

            bindingSet.Apply();
        }

        public override bool DispatchTouchEvent(MotionEvent motionEvent)
        {
            // While the radial menu is visible, every touch goes to the overlay and is reported as
            // handled, so the navigation bar and tabs beneath receive nothing.
            if (_radialMenuOverlayView != null && _radialMenuOverlayView.Visible)
            {
                _radialMenuOverlayView.DispatchTouchEvent(motionEvent);
                return true;
            }
            return base.DispatchTouchEvent(motionEvent);
        }

        public override bool OnInterceptTouchEvent(MotionEvent motionEvent)
        {
            // The overlay sees each event that passes through interception, but the base result is
            // returned, so this never takes the gesture away from the children.
            _radialMenuOverlayView?.OnWindowTouchEventIntercepted(motionEvent);
            return base.OnInterceptTouchEvent(motionEvent);
        }

        public ICommand<CrossSize> SetSizeCommand { get; set; }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            // Posting to the main looper runs the command on a later turn of the message loop
            // instead of inside the size change callback.
            Looper.MainLooper.PostAction(() =>
            {
                // Width and height are in pixels and are converted to cross-platform units through
                // the view's Context.
                SetSizeCommand?.Execute(new Util.Size(w, h).ToCrossSize(Context));
            });
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var allocatedWidth = MeasureSpec.GetSize(widthMeasureSpec);
            var allocatedHeight = MeasureSpec.GetSize(heightMeasureSpec);

            // An unspecified spec lets the navigation bar and notification pick their own height.
            var unconstrainedSpec = MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);

            _navigationBarView?.Measure(widthMeasureSpec, unconstrainedSpec);

            var navigationBarHeight = _navigationBarView?.MeasuredHeight ?? 0;

            // The tab area gets whatever height the bar leaves. For example, 1920 px allocated
            // with a 168 px bar gives an exact height of 1752. Without a bar it gets all 1920, and
            // the result never goes below 0.
            var tabContainerHeight = Math.Max(0, allocatedHeight - navigationBarHeight);

            _tabContainerView?.Measure(widthMeasureSpec, MeasureSpec.MakeMeasureSpec(tabContainerHeight, MeasureSpecMode.Exactly));

            if (_notificationView != null)
            {
                // A wrap-content notification is first measured without constraints and measured
                // again at the allocated width only when it would be wider than the window.
                if (_notificationView.DisplayWidth == NotificationWidth.WrapContent)
                {
                    _notificationView.Measure(unconstrainedSpec, unconstrainedSpec);

                    if (_notificationView.MeasuredWidth > allocatedWidth)
                    {
                        _notificationView.Measure(widthMeasureSpec, unconstrainedSpec);
                    }
                }
                else
                {
                    // Any other width mode is measured at the window width and laid out from the
                    // left edge.
                    _notificationView?.Measure(widthMeasureSpec, unconstrainedSpec);
                }
            }

            // The overlay receives the parent's own specs, so it matches the full window size.
            _radialMenuOverlayView?.Measure(widthMeasureSpec, heightMeasureSpec);

            // The view always takes exactly the space it is offered, whatever its children
            // measure.
            SetMeasuredDimension(allocatedWidth, allocatedHeight);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            var y = 0;

            _navigationBarView?.Layout(0, 0, MeasuredWidth, _navigationBarView.MeasuredHeight);

            y += _navigationBarView?.MeasuredHeight ?? 0;

            // The tab container starts below the bar and runs to the bottom, matching the height
            // given to it in OnMeasure.
            _tabContainerView?.Layout(0, y, MeasuredWidth, MeasuredHeight);

            if (_notificationView != null)
            {
                if (_notificationView.DisplayWidth == NotificationWidth.WrapContent)
                {
                    // Centers a wrap-content notification horizontally. For example, a 1080 px
                    // window and a 600 px notification give x = 240. If the notification is wider
                    // than the window, it starts at 0.
                    var x = Math.Max(0, MeasuredWidth - _notificationView.MeasuredWidth) / 2;

                    _notificationView.Layout(x, 0, x + _notificationView.MeasuredWidth, _notificationView.MeasuredHeight);
                }
                else
                {
                    _notificationView?.Layout(0, 0, _notificationView.MeasuredWidth, _notificationView.MeasuredHeight);
                }
            }

            // The notification and the overlay are both placed at the top, so they draw over the
            // bar and tabs rather than pushing them down.
            _radialMenuOverlayView?.Layout(0, 0, MeasuredWidth, MeasuredHeight);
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
            // Nothing happens until both a notification and its view exist. The view then gets the
            // window's data context, not the notification object.
            if (_notification != null && _notificationView != null)
                _notificationView.DataContext = BindingContext.DataContext;
        }

        public IEnumerable<ICommandItem> LeftSideCommands
        {
            get => _leftSideCommands;
            set
            {
                _leftSideCommands = value;
                // Each assignment rebuilds the container's buttons from the new sequence.
                CommandsChanged(_leftSideButtonContainer, _leftSideCommands);
            }
        }
        public IEnumerable<ICommandItem> RightSideCommands
        {
            get => _rightSideCommands;
            set
            {
                _rightSideCommands = value;
                CommandsChanged(_rightSideButtonContainer, _rightSideCommands);
            }
        }

        public Color NavigationBarBackgroundColor
        {
            get => _navigationBarBackgroundColor;
            set
            {
                _navigationBarBackgroundColor = value;
                // The bar is looked up by id on each change, because this binding can fire before
                // SetupViews has run.
                FindViewById(Resource.Id.navigationBar)?.SetBackgroundColor(value);
                _systemBarsController?.SetColors(value);
            }
        }

        private void CommandsChanged(ViewGroup commandButtonContainer, IEnumerable<ICommandItem> commands)
        {
            // Old buttons are removed first, so passing the same commands again does not create
            // duplicates.
            commandButtonContainer.RemoveAllViews();

            foreach (var commandItem in commands)
            {
                commandButtonContainer.AddView(CreateCommandButton(commandButtonContainer, commandItem));
            }
        }
        private View CreateCommandButton(ViewGroup parentView, ICommandItem commandItem)
        {
            // Inflating with attachToRoot false applies the container's layout params without
            // adding the view, and the caller adds it.
            var view = LayoutInflater.From(Context).Inflate(Resource.Layout.AppComponent_NavigationBarButton, parentView, false);
            if (!(view is NavigationBarButtonView commandButtonView))
            {
                // If the layout root is not a NavigationBarButtonView, it is returned as is, with
                // no bindings.
                return view;
            }

            commandButtonView.SetBindings(commandItem);

            return commandButtonView;
        }

        public ITab CurrentTab
        {
            get => _currentTab;
            set 
            {
                _currentTab = value;
                // The cache shows the view for this tab, creating it through CreateTabView when
                // needed.
                DisplayTab(value);
            }
        }

        public ObservableCollection<ITab> Tabs
        {
            get => _tabs;
            set
            {
                // The handler is taken off the old collection before the swap, so changes to it no
                // longer reach the tab cache.
                if (_tabs != null)
                    _tabs.CollectionChanged -= OnTabsChanged;

                _tabs = value;

                if (_tabs != null)
                    _tabs.CollectionChanged += OnTabsChanged;
            }
        }

        private void DisplayTab(ITab tab)
        {
            _tabViewCache.DisplayViewModel(tab);
        }
        private TabView CreateTabView(ITab tab)
        {
            return new TabView(Context, _widgetViewFactory, tab);
        }
        private void OnTabsChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            // Adds, removes and other collection changes are forwarded to the cache so it can
            // update its tab views.
            _tabViewCache.OnViewModelCollectionChanged(eventArgs);
        }

        public PopupViewModel Popup
        {
            get => _popup;
            set 
            {
                _popup = value;

                // A null assignment does nothing. Each non-null assignment creates and shows a new
                // PopupView.
                if (_popup != null)
                {
                    ShowPopup();
                }
            }
        }
        private void ShowPopup()
        {
            // The popup gets the window's data context along with its own view model.
            var popupView = new PopupView(Context, _popup, _widgetViewFactory, BindingContext?.DataContext);
            popupView.Show();
        }
        private void RemoveFragmentState(Bundle state)
        {
            // Both keys are removed from the given bundle, one for the framework fragment state
            // and one for the support library's.
            state.Remove("android:fragments");
            state.Remove("android:support:fragments");
        }

        public RadialMenuViewModel RadialMenu
        {
            get => _radialMenu;
            set 
            {
                _radialMenu = value;

                // Null hides the overlay, but only if it is visible. Any other value starts
                // showing the menu.
                if (RadialMenu == null)
                {
                    HideRadialMenu();
                    return;
                }

                ShowRadialMenu(RadialMenu);
            }
        }
        private void InitializeRadialMenu()
        {
            _radialMenuOverlayView = new RadialMenuOverlayView(Context);
            _radialMenuOverlayView.DidDisappear += OnRadialMenuDidDisappear;

            AddView(_radialMenuOverlayView, new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
        }
        private void ShowRadialMenu(RadialMenuViewModel radialMenuViewModel)
        {
            // The show task is not awaited, so the setter returns before the menu has finished
            // appearing.
            _radialMenuOverlayView?.ShowAsync(radialMenuViewModel).Forget();
        }
        private void HideRadialMenu()
        {
            if (_radialMenuOverlayView != null
                && _radialMenuOverlayView.Visible)
            {
                _radialMenuOverlayView.Hide();
            }
        }

        private void OnRadialMenuDidDisappear(object sender, RadialMenuItem radialMenuItem)
        {
            // When the overlay disappears, the current menu view model is closed. The chosen item
            // passed to the handler is not used here.
            RadialMenu?.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Assigning null through the setter detaches the collection change handler from
                // the current tabs.
                Tabs = null;

                if (_radialMenuOverlayView != null)
                {
                    // The overlay's event handler is removed here, so the overlay no longer calls
                    // back into this view after disposal.
                    _radialMenuOverlayView.DidDisappear -= OnRadialMenuDidDisappear;
                }

                _systemBarsController = null;
            }

            base.Dispose(disposing);
        }
    }
}
