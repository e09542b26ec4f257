/*
 * The launcher activity builds one full-screen RelativeLayout that holds a logo-and-progress
 * overlay and, when present, an inflated WindowView. One-way bindings to an IAppViewModel drive
 * all of this through property setters: Window swaps the WindowView, ProgressVisible fades the
 * overlay in or hides it, Logo loads the image, and CurrentPage opens the matching page activity.
 * StartActivityForResultAsync pairs request codes with tasks that OnActivityResult completes.
 * SystemBarsController gives window content access to the bar-color helpers of ActivityBase. The
 * static Instance points at the activity that is the task root.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;

using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;

using Plugin.CurrentActivity;

using DorvaLin.Android.Core.Converters;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Layout;

using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Pages;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.CrossApp.Core;
using DorvaLin.CrossApp.Core.Login;
using DorvaLin.CrossApp.Core.Pages;

using LorleRix.DomainEntity;

using LayoutRules = Android.Widget.LayoutRules;
using Orientation = Android.Widget.Orientation;
using AColor = Android.Graphics.Color;

namespace DorvaLin.Android.Core.Activities
{
    [Activity(MainLauncher = true, Exported = true, ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Navigation | ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public sealed class AppActivity : BindingOwnerActivityBase
    {
        /// <summary>
        /// Fixed id used to register and look up this activity's data context; RegisterDataContext
        /// and ActivityId both use it.
        /// </summary>
        private const string APP_ACTIVITY_ID = "AppActivity";

        /// <summary>
        /// Static counter that starts at 1 and rises with each request. Because it and the
        /// dictionary are static, a result delivered to a recreated instance still finds the task
        /// registered by an earlier instance.
        /// </summary>
        private static int _pendingActivityRequestCode = 1;
        private static readonly Dictionary<int, TaskCompletionSource<Intent>> PendingActivityResults = new();

        private RelativeLayout _rootLayout;

        private ImageView _logoView;
        private LinearLayout _progressLayout;
        private ProgressAnimationView _progressAnimationView;
        private bool _progressVisible;
        private ICrossImage _logo;

        private WindowView _windowView;
        private IWindow _window;

        private ICrossPage _currentPage;

        /// <summary>
        /// Created in the constructor from ActivityBase's bar helpers and handed to each
        /// WindowView, so window content can recolor the bars without a reference to the activity.
        /// </summary>
        private readonly SystemBarsController _systemBarsController;

        protected override string ActivityId => APP_ACTIVITY_ID;
        public static AppActivity Instance { get; private set; }

        public AppActivity()
        {
            _systemBarsController = new(SetStatusBarColor, SetNavigationBarColor, ResetNavigationBarColor);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A launch that lands on top of an existing task is closed at once with no transition
            // animation; returning early leaves Instance and the UI of the existing root
            // untouched.
            if (!IsTaskRoot)
            {
                Finish();
                OverridePendingTransition(0, 0);
                return;
            }

            // Only the task-root instance becomes Instance.
            Instance = this;

            // Set default colors
            _systemBarsController.SetDefaultColors();

            _rootLayout = new RelativeLayout(this);

            // Progress displaying
            SetupProgressViews();

            // The progress views are already inside _rootLayout, so they appear with it.
            AddContentView(_rootLayout, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));


            // Applied last because the bound setters use _rootLayout, _logoView and the progress
            // views, which must exist by now.
            SetBindings();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Removes fragment state under the framework, support-library and AndroidX saved-state
            // keys, so a recreated activity does not restore old fragments.
            RemoveFragmentState(outState);
        }

        private void RemoveFragmentState(Bundle state)
        {
            state.Remove("android:fragments");
            state.Remove("android:support:fragments");
            state.GetBundle("androidx.lifecycle.BundlableSavedStateRegistry.key")?.Remove("android:support:fragments");
        }

        /// <summary>
        /// The base method is not called, so saved view-hierarchy state is never applied; the UI is
        /// rebuilt through the bindings instead.
        /// </summary>
        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            // do nothing
        }

        protected override void OnPause()
        {
            // Bindings are cleared only when the activity is finishing, not on every pause.
            if (IsFinishing)
            {
                this.ClearAllBindings();
            }
            base.OnPause();
        }

        protected override void OnDestroy()
        {
            // Only clears Instance if it still points at this object, so a finishing duplicate
            // cannot null out the live root.
            if (IsFinishing && 
                Instance == this)
            {
                Instance = null;
            }

            base.OnDestroy();
        }

        protected override bool PersistDataContext => true;

        /// <summary>
        /// Lets callers register the view model for this activity under its fixed id without
        /// needing an instance.
        /// </summary>
        public static void RegisterDataContext(object dataContext)
        {
            BindingOwnerActivityBase.RegisterDataContext(APP_ACTIVITY_ID, dataContext);
        }

        private void SetBindings()
        {
            var set = this.CreateBindingSet<AppActivity, IAppViewModel>();

            // Every binding is one-way from the view model, and each property setter below does
            // the UI work for its value.
            set.Bind(this).For(view => view.Window).To(vm => vm.Window).OneWay();
            set.Bind(this).For(view => view.ProgressVisible).To(vm => vm.ProgressVisible).OneWay();
            set.Bind(this).For(view => view.Logo).To(vm => vm.Logo).OneWay();

            set.Bind(this).For(view => view.CurrentPage).To(vm => vm.CurrentPage).OneWay();
            set.Bind(this).For(view => view.ResetCurrentPageCommand).To(vm => vm.ResetCurrentPageCommand).OneWay();

            set.Bind(this).For(view => view.GoBackCommand).To(vm => vm.GoBackCommand).OneWay();

            set.Apply();
        }

        public bool ProgressVisible
        {
            get => _progressVisible;
            set
            {
                _progressVisible = value;
                UpdateProgressVisible();
            }
        }

        public ICrossImage Logo
        {
            get => _logo;

            set
            {
                _logo = value;
                // Before SetupProgressViews runs there is no view, so the value is only stored; a
                // null logo leaves the current image in place.
                if (_logoView is not null)
                {
                    _logo?.SetToImageView(_logoView, new CrossBitmapDecodeOptions { MaxWidth = new CrossDimension(Dimensions.AppLogoMaxWidth), MaxHeight = new CrossDimension(Dimensions.AppLogoMaxHeight), ScaleToDisplay = true });
                }
            }
        }

        /// <summary>
        /// Builds a vertical column centered in the root: the logo box at the logo's maximum size,
        /// then the progress animation 24 points below it.
        /// </summary>
        private void SetupProgressViews()
        {
            _progressLayout = new LinearLayout(this)
            {
                Orientation = Orientation.Vertical
            };
            _progressLayout.SetGravity(GravityFlags.CenterHorizontal);
            var paramsLogo = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

            paramsLogo.AddRule(LayoutRules.CenterInParent);

            _logoView = new ImageView(this);
            _logoView.SetScaleType(ImageView.ScaleType.FitCenter);

            // The box uses the same maximum width and height, in pixels, that Logo passes as
            // decode limits.
            _progressLayout.AddView(_logoView, new LinearLayout.LayoutParams(this.ConvertPointsToPixels(Dimensions.AppLogoMaxWidth), this.ConvertPointsToPixels(Dimensions.AppLogoMaxHeight)));

            // Progress animation.
            _progressAnimationView = new ProgressAnimationView(this);

            _progressLayout.AddView(_progressAnimationView, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            {
                TopMargin = this.ConvertPointsToPixels(24)
            });

            _rootLayout.AddView(_progressLayout, paramsLogo);
        }

        private void UpdateProgressVisible()
        {
            if (ProgressVisible)
            {
                ShowProgress();
            }
            else
            {
                HideProgress();
            }
        }

        /// <summary>
        /// Each show starts the animation and fades the overlay in from alpha 0 to 1 over
        /// AppProgressFadeTransitionDuration.
        /// </summary>
        private void ShowProgress()
        {
            _progressAnimationView.Start();

            _progressLayout.Visibility = ViewStates.Visible;
            _progressLayout.Alpha = 0;
            _progressLayout.Animate()
                .SetDuration((long) Dimensions.AppProgressFadeTransitionDuration.TotalMilliseconds)
                .SetInterpolator(new AccelerateDecelerateInterpolator())
                .Alpha(1)
                .WithLayer();
        }

        private void HideProgress()
        {
            // Hiding has no fade: the animation stops and the overlay is removed from layout
            // immediately.
            _progressAnimationView.Stop();

            _progressLayout.Visibility = ViewStates.Gone;
        }

        public IWindow Window
        {
            get => _window;
            set
            {
                _window = value;
                UpdateWindow();
            }
        }

        /// <summary>
        /// The old view is removed and disposed before any replacement, so the root holds at most
        /// one WindowView; a null Window puts back the default bar colors.
        /// </summary>
        private void UpdateWindow()
        {
            if (_windowView != null)
            {
                _rootLayout.RemoveView(_windowView);
                _windowView.Dispose();
                _windowView = null;
            }

            if (Window != null)
            {
                _windowView = LayoutInflater.Inflate(Resource.Layout.AppComponent_Window, null) as WindowView;

                // If the inflated root is not a WindowView, no window is shown; the field was
                // already cleared above.
                if (_windowView is null)
                {
                    return;
                }

                var param = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                param.AddRule(LayoutRules.AlignParentLeft);
                param.AddRule(LayoutRules.AlignParentRight);
                param.AddRule(LayoutRules.AlignParentTop);
                param.AddRule(LayoutRules.AlignParentBottom);

                _windowView.Alpha = 0;
                _rootLayout.AddView(_windowView, param);

                // Uses the root's measured size at this moment, which is 0×0 if the root has not
                // been measured yet.
                _windowView.Initialize(Window, new Size(_rootLayout.MeasuredWidth, _rootLayout.MeasuredHeight), _systemBarsController);

                // Placed above the progress overlay, then faded in from alpha 0 over
                // MainWindowTransitionDuration.
                _windowView.BringToFront();

                _windowView.Animate()
                    .SetDuration((long) Dimensions.MainWindowTransitionDuration.TotalMilliseconds)
                    .SetInterpolator(new AccelerateDecelerateInterpolator())
                    .Alpha(1)
                    .WithLayer();

            }
            else
            {
                _systemBarsController.SetDefaultColors();
            }
        }

        public ICrossPage CurrentPage
        {
            get => _currentPage;
            set
            {
                // Setting the page currently held is ignored; null only clears the field and shows
                // nothing.
                if (_currentPage == value)
                {
                    return;
                }
                _currentPage = value;
                if (_currentPage != null)
                {
                    ShowPage(_currentPage);
                }
            }
        }

        public ICommand ResetCurrentPageCommand { get; set; }

        /// <summary>
        /// Registers the page as a data context under a new id from GUID.Generate and puts that id
        /// in the intent, so the page activity can find its page. Page types with no activity get
        /// their closed command instead. In both cases ResetCurrentPageCommand is posted to the
        /// main looper, so it runs after this setter has returned.
        /// </summary>
        private void ShowPage(ICrossPage page)
        {
            // The page is started from whichever activity is in the foreground, so it opens on top
            // of that activity rather than on top of this one.
            var currentActivity = CrossCurrentActivity.Current.Activity;

            var dti = GUID.Generate().ToString();
            RegisterDataContext(dti, page);

            var activityType = GetPageActivityType(page);
            if (activityType != null)
            {
                var pageIntent = new Intent(this, activityType);
                pageIntent.PutExtra(ActivityIdKey, dti);

                currentActivity.StartActivity(pageIntent);
                // Enter animation comes from the page's transition, while the activity underneath
                // holds still.
                currentActivity.OverridePendingTransition(page.Transition.GetEnterAnimationId(), Resource.Animation.hold);
                
            }
            else if (page != null)
            {
                // No activity handles this page type, so the page is told it was closed.
                page.NotifyClosedCommand?.Execute(null);
            }

            MainLooper.PostAction(() =>
            {
                ResetCurrentPageCommand?.Execute(null);
            });
        }

        /// <summary>
        /// The first match wins in this order; for example, a LoginPage that also implements
        /// ICrossPageWithControlContent opens PageWithControlContentActivity.
        /// </summary>
        private Type GetPageActivityType(ICrossPage page)
        {
            if (page is ICrossPageWithControlContent)
            {
                return typeof(PageWithControlContentActivity);
            }
            if (page is LoginPage)
            {
                return typeof(DorvaLin.Android.Core.Login.LoginActivity);
            }
            if (page is ICrossAppControlPage)
            {
                return typeof(AppControlPageActivity);
            }
            return null;
        }

        public async Task<Intent> StartActivityForResultAsync(Intent intent)
        {
            // The code is reserved and its task is registered before the activity starts, so a
            // fast result still finds an entry; the task is kept here, since that result removes it.
            var requestCode = _pendingActivityRequestCode++;
            var pending = PendingActivityResults[requestCode] = new TaskCompletionSource<Intent>();

            // Example: the first call uses request code 1 and the next uses 2. The awaited value
            // is the returned data on Result.Ok and null for any other result code.
            StartActivityForResult(intent, requestCode);

            return await pending.Task;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Request codes not registered here, such as those started elsewhere, are ignored
            // after base handling.
            if (!PendingActivityResults.TryGetValue(requestCode, out var tcs))
            {
                return;
            }

            // A cancelled or failed result completes the task with null instead of an exception.
            tcs.TrySetResult(resultCode == Result.Ok ? data : null);
            PendingActivityResults.Remove(requestCode);
        }

        public IFunction<bool> GoBackCommand { get; set; }

        /// <summary>
        /// The view model's GoBackCommand is asked first, and a true result means it handled back.
        /// Otherwise, a root activity sends its task to the background instead of finishing, which
        /// keeps the activity alive.
        /// </summary>
        public override void OnBackPressed()
        {
            if (GoBackCommand is not null &&
                GoBackCommand.Execute())
            {
                return;
            }

            if (IsTaskRoot)
            {
                MoveTaskToBack(false);
            }
            else
            {
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// Matches the signature of ActivityBase's SetStatusBarColor and SetNavigationBarColor, so
        /// those methods can be passed in directly.
        /// </summary>
        internal delegate void SetSystemBarColorDelegate(AColor color, bool isLightColor);

        /// <summary>
        /// Holds the activity's bar-color helpers as delegates and exposes two fixed color schemes
        /// to whoever holds the controller.
        /// </summary>
        public class SystemBarsController
        {
            private readonly SetSystemBarColorDelegate _setStatusBarColorAction;
            private readonly SetSystemBarColorDelegate _setNavigationBarColorAction;
            private readonly Action _resetNavigationBarColorAction;

            internal SystemBarsController(SetSystemBarColorDelegate setStatusBarColorAction,
                                         SetSystemBarColorDelegate setNavigationBarColorAction,
                                         Action resetNavigationBarColorAction)
            {
                _setStatusBarColorAction = setStatusBarColorAction;
                _setNavigationBarColorAction = setNavigationBarColorAction;
                _resetNavigationBarColorAction = resetNavigationBarColorAction;
            }

            /// <summary>
            /// Status bar gets the given color with the light flag off; the navigation bar is reset
            /// to black rather than matched.
            /// </summary>
            public void SetColors(AColor statusBarColor)
            {
                _setStatusBarColorAction(statusBarColor, false);
           
                _resetNavigationBarColorAction();
            }

            /// <summary>
            /// Both bars take the app background color with the light flag on; this scheme is used
            /// at startup and whenever the window is removed.
            /// </summary>
            public void SetDefaultColors()
            {
                _setStatusBarColorAction(Colors.AppBackground.ToAndroidColor(), true);
                _setNavigationBarColorAction(Colors.AppBackground.ToAndroidColor(), true);
            }
        }
    }
}
