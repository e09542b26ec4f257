/*
 * Hosts the login flow as an Android activity that receives every value one-way from a LoginPage
 * view model. Each time the bound current step view model is set, the matching step layout is
 * inflated, bound to that view model and placed in a fresh scroll container added to the root
 * layout. From the second step on, the new container slides in while the previous one slides out
 * and is removed. Slide direction is read from NavigatedForwardToCurrentFragment at the moment
 * CurrentFragment is set, so that flag must already hold its new value. Bound flags fade a
 * progress overlay and its cancel button in and out.
 */
using System.Windows.Input;
using Android.Animation;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Activities;
using DorvaLin.Android.Core.Login.Fragments;
using DorvaLin.Android.Core.Util;
using DorvaLin.CrossApp.Core.Login;
using DorvaLin.CrossApp.Core.Login.Fragments;
using DorvaLin.Core.Base.Resource;
using Java.Lang;

namespace DorvaLin.Android.Core.Login
{
    /// <summary>
    /// Listing these configuration changes makes Android deliver them to the running activity
    /// instead of recreating it, so the shown step containers and any running transition stay in
    /// place on rotation or keyboard changes; AdjustResize shrinks the window when the soft
    /// keyboard opens.
    /// </summary>
    [Activity(
        ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Navigation | ConfigChanges.Orientation
                               | ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize,
        Exported = false, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class LoginActivity : PageActivityBase
    {
        #region Variables

        // Views
        private RelativeLayout        _rootLayout;
        /// <summary>
        /// Scroll container of the step now on screen; it stays null until the first step is shown,
        /// which is how ShowFragmentView tells the first display (focus only) from a transition
        /// (animate).
        /// </summary>
        private ScrollView            _currentFragmentScrollView;
        /// <summary>
        /// Covers the step containers; it is brought to the front again after every new container
        /// is added, since a later child would otherwise draw over it.
        /// </summary>
        private ViewGroup             _progressOverlay;
        private ProgressBar           _progressBar;
        private TextView              _cancelButton;

        // Data
        private LoginFragmentViewModel _currentFragment;

        // State
        private bool    _operationProgressVisible;
        private bool    _cancelOperationButtonVisible;

        #endregion

        #region Properties

        /// <summary>
        /// The setter has no equality check, so every assignment builds and shows a new step view;
        /// a null or unrecognised view model falls to the default case and leaves the screen
        /// unchanged.
        /// </summary>
        public LoginFragmentViewModel CurrentFragment
        {
            get => _currentFragment;
            set
            {
                _currentFragment = value;
                OnCurrentFragmentChanged();
            }
        }

        /// <summary>
        /// Read by AnimateFragmentView: true slides the new step in from the positive X side, false
        /// from the negative side.
        /// </summary>
        public bool NavigatedForwardToCurrentFragment { get; set; }

        public ICommand BackCommand { get; set; }

        /// <summary>
        /// Back runs BackCommand only when this is true and the current step does not set
        /// SuppressBackNavigation.
        /// </summary>
        public bool CanNavigateBack { get; set; }

        /// <summary>
        /// The equality guard keeps a repeated binding push from restarting the fade animation.
        /// </summary>
        public bool OperationProgressVisible
        {
            get => _operationProgressVisible;
            set
            {
                if (this._operationProgressVisible == value)
                {
                    return;
                }

                _operationProgressVisible = value;
                UpdateProgressVisible();
            }
        }

        /// <summary>
        /// Same guard as OperationProgressVisible, so an unchanged value does not replay the cancel
        /// button fade.
        /// </summary>
        public bool CancelOperationButtonVisible
        {
            get => _cancelOperationButtonVisible;
            set
            {
                if (this._cancelOperationButtonVisible == value)
                {
                    return;
                }

                this._cancelOperationButtonVisible = value;
                UpdateCancelOperationButtonVisible();
            }
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// SetupViews must run before SetupBindings, because the bindings target _cancelButton,
        /// which is null until SetupViews looks it up.
        /// </summary>
        protected override void Setup()
        {
            // Status Bar & Navigation Bar
            SetStatusBarColor(Colors.LoginBackgroundColor.ToAndroidColor(), true);
            SetNavigationBarColor(Colors.LoginBackgroundColor.ToAndroidColor(), true);

            // Views
            SetupViews();

            // Bindings
            SetupBindings();
        }

        private void SetupViews()
        {
            // Central content view
            SetContentView(LayoutInflater.Inflate(Resource.Layout.Activity_Login, root: null));

            // Current view
            _rootLayout       = FindViewById<RelativeLayout>(Resource.Id.loginRoot);
            _progressOverlay  = FindViewById<ViewGroup>(Resource.Id.loginProgressOverlay);
            _progressBar      = FindViewById<ProgressBar>(Resource.Id.loginProgressBar);
            _cancelButton     = FindViewById<TextView>(Resource.Id.loginCancelButton);

            // Styles
            _progressBar.IndeterminateDrawable = new LoginIndeterminateProgressDrawable();
        }

        /// <summary>
        /// Every binding is one-way from the view model into this activity, so all UI reactions
        /// happen inside the property setters above.
        /// </summary>
        private void SetupBindings()
        {
            var set = this.CreateBindingSet<LoginActivity, LoginPage>();

            set.Bind(this)
                .For(view => view.NavigatedForwardToCurrentFragment)
                .To(viewModel => viewModel.NavigatedForwardToCurrentFragment)
                .OneWay();
            set.Bind(this)
                .For(view => view.CurrentFragment)
                .To(viewModel => viewModel.CurrentFragment)
                .OneWay();
            set.Bind(this)
                .For(view => view.BackCommand)
                .To(viewModel => viewModel.BackCommand)
                .OneWay();
            set.Bind(this)
                .For(view => view.CanNavigateBack)
                .To(viewModel => viewModel.CanNavigateBack)
                .OneWay();
            set.Bind(this)
                .For(view => view.OperationProgressVisible)
                .To(viewModel => viewModel.OperationProgressVisible)
                .OneWay();
            set.Bind(this)
                .For(view => view.CancelOperationButtonVisible)
                .To(viewModel => viewModel.CancelOperationButtonVisible)
                .OneWay();

            // The cancel button's text follows the label of the cancel command, and its Click
            // event runs that command.
            set.Bind(_cancelButton)
                .For(view => view.Text).To(viewModel => viewModel.CancelOperationCommand.Label).OneWay();
            set.Bind(_cancelButton)
                .For("Click").To(viewModel => viewModel.CancelOperationCommand).OneWay();

            set.Apply();
        }

        #endregion

        #region Methods

        /// <summary>
        /// A null result from CreateFragmentView means nothing is added and the current step stays
        /// on screen.
        /// </summary>
        private void OnCurrentFragmentChanged()
        {
            var currentFragmentView = CreateFragmentView(CurrentFragment);
            if (currentFragmentView != null)
            {
                ShowFragmentView(currentFragmentView);
            }
        }

        /// <summary>
        /// Picks the layout by the runtime type of the view model; the explicit cast in the local
        /// function throws if a layout's root is not a LoginFragmentViewBase, while the
        /// null-conditional call only covers a null inflation result.
        /// </summary>
        private LoginFragmentViewBase CreateFragmentView(LoginFragmentViewModel viewModel)
        {
            switch (viewModel)
            {
                case LoginTypeSelectionFragmentViewModel _:
                    return CreateFragmentView(Resource.Layout.Login_TypeSelectionFragment);
                case LoginQrCodeFragmentViewModel _:
                    return CreateFragmentView(Resource.Layout.Login_QrCodeFragment);
                case LoginCustomServerFragmentViewModel _:
                    return CreateFragmentView(Resource.Layout.Login_CustomServerFragment);
                case LoginCredentialsFragmentViewModel _:
                    return CreateFragmentView(Resource.Layout.Login_CredentialsFragment);
                case LoginOAuthFragmentViewModel _:
                    return CreateFragmentView(Resource.Layout.Login_OAuthFragment);
                case LoginSecurityFragmentViewModel _:
                    return CreateFragmentView(Resource.Layout.Login_SecurityFragment);
                default:
                    return null;
            }

            LoginFragmentViewBase CreateFragmentView(int layoutId)
            {
                var fragmentView = (LoginFragmentViewBase) LayoutInflater.Inflate(layoutId, root: null);
                fragmentView?.SetBindings(viewModel);

                return fragmentView;
            }
        }

        /// <summary>
        /// Each step gets its own container inflated against _rootLayout for layout parameters but
        /// not attached, then added explicitly; if the inflated view is not a ScrollView, the
        /// method returns before anything is added.
        /// </summary>
        private void ShowFragmentView(LoginFragmentViewBase fragmentView)
        {
            if (!(LayoutInflater.Inflate(Resource.Layout.Login_FragmentContainer, _rootLayout, attachToRoot: false) is ScrollView fragmentContainerScrollView))
            {
                return;
            }

            _rootLayout.AddView(fragmentContainerScrollView);
            _progressOverlay.BringToFront();

            var fragmentContainerLayout = fragmentContainerScrollView.FindViewById<ViewGroup>(Resource.Id.loginFormContainer);
            fragmentContainerLayout.AddView(fragmentView);

            // With no previous container there is nothing to animate, so focus is set at once;
            // otherwise focus waits until the slide-in finishes.
            if (_currentFragmentScrollView != null)
            {
                AnimateFragmentView(_currentFragmentScrollView, fragmentContainerScrollView, fragmentView);
            }
            else
            {
                FocusFragmentView(fragmentView);
            }

            // Remembered so the next transition can slide this container out; the container it
            // replaces is removed from the root only when its own animation ends.
            _currentFragmentScrollView = fragmentContainerScrollView;
        }

        /// <summary>
        /// Focus is requested in a posted callback so it runs after the freshly added view has been
        /// laid out, and the keyboard is then shown for whatever view holds focus; with no default
        /// view, keyboard focus is cleared from the root's focused child instead.
        /// </summary>
        private void FocusFragmentView(LoginFragmentViewBase fragmentView)
        {
            var defaultFocusedView = fragmentView?.DefaultFocusedView;
            if (defaultFocusedView != null)
            {
                defaultFocusedView.Post(() =>
                {
                    defaultFocusedView.RequestFocus();
                    Window?.CurrentFocus?.ShowKeyboard();
                });
            }
            else
            {
                var clearFocusControl = _rootLayout.FocusedChild;
                clearFocusControl?.ClearKeyboardFocus();
            }
        }

        /// <summary>
        /// Example with a slide distance of 40 pixels going forward: the new container starts at X
        /// 40 with alpha 0 and moves to 0 while the old one moves to X -40 and fades out; going
        /// back, the sign flips, so the new one enters from -40 and the old leaves toward 40.
        /// Scrollbars stay off during the move, and each animation runs on a hardware layer.
        /// </summary>
        private void AnimateFragmentView(ScrollView oldContainerView, ScrollView newContainerView, LoginFragmentViewBase fragmentView)
        {
            var containerTranslation = this.ConvertPointsToPixels(Dimensions.LoginFragmentTransitionSlideTranslation);
            if (!NavigatedForwardToCurrentFragment)
            {
                containerTranslation = -containerTranslation;
            }

            oldContainerView.VerticalScrollBarEnabled = false;
            newContainerView.VerticalScrollBarEnabled = false;

            newContainerView.Alpha        = 0f;
            newContainerView.TranslationX = containerTranslation;

            oldContainerView.Animate()
                .SetDuration((long) Dimensions.LoginFragmentTransitionDuration.TotalMilliseconds)
                .SetInterpolator(new AccelerateDecelerateInterpolator())
                .TranslationX(-containerTranslation)
                .Alpha(0f)
                .WithLayer()
                .WithEndAction(new Java.Lang.Runnable(() =>
                {
                    _rootLayout.RemoveView(oldContainerView);
                }));

            newContainerView.Animate()
                .SetDuration((long) Dimensions.LoginFragmentTransitionDuration.TotalMilliseconds)
                .SetInterpolator(new AccelerateDecelerateInterpolator())
                .TranslationX(0)
                .Alpha(1f)
                .WithLayer()
                .WithEndAction(new Java.Lang.Runnable(() =>
                {
                    newContainerView.VerticalScrollBarEnabled = true;
                    FocusFragmentView(fragmentView);
                }));
        }

        /// <summary>
        /// The short-circuit means CurrentFragment is read only when CanNavigateBack is true;
        /// otherwise the task is moved to the background instead of the activity finishing.
        /// </summary>
        public override void OnBackPressed()
        {
            if (this.CanNavigateBack && !CurrentFragment.SuppressBackNavigation)
            {
                BackCommand?.Execute(parameter: null);
            }
            else
            {
                MoveTaskToBack(true);
            }
        }

        /// <summary>
        /// Showing starts the overlay at alpha 0, makes it visible and frontmost, sets the progress
        /// bar's visibility to match and the cancel button's from its current flag, then fades in;
        /// hiding fades out and sets Gone only in the end action, so the fade stays visible.
        /// </summary>
        private void UpdateProgressVisible()
        {
            if (this.OperationProgressVisible)
            {
                // We must clear the focused view, because otherwise the view might automatically scroll the window to that positon when the progress overlay is displayed.
                var clearFocusedView = _rootLayout.FocusedChild;
                clearFocusedView?.ClearKeyboardFocus();

                this._progressOverlay.Alpha      = 0f;
                this._progressOverlay.Visibility = ViewStates.Visible;
                this._progressOverlay.BringToFront();
                this._progressBar.Visibility     = this._progressOverlay.Visibility;
                this._cancelButton.Visibility    = this.CancelOperationButtonVisible ? ViewStates.Visible : ViewStates.Gone;

                this._progressOverlay.Animate()
                    .SetDuration((long) Dimensions.LoginProgressFadeDuration.TotalMilliseconds)
                    .SetInterpolator(new AccelerateDecelerateInterpolator())
                    .Alpha(1f)
                    .WithLayer();
            }
            else
            {
                this._progressOverlay.Animate()
                    .SetDuration((long) Dimensions.LoginProgressFadeDuration.TotalMilliseconds)
                    .SetInterpolator(new AccelerateDecelerateInterpolator())
                    .Alpha(0f)
                    .WithLayer()
                    .WithEndAction(new Runnable(() =>
                    {
                        _progressOverlay.Visibility = ViewStates.Gone;
                    }));
            }
        }

        /// <summary>
        /// Mirrors the overlay fade for the cancel button alone: it is made visible at alpha 0
        /// before fading in, and set to Gone only once the fade-out ends.
        /// </summary>
        private void UpdateCancelOperationButtonVisible()
        {
            if (this.CancelOperationButtonVisible)
            {
                this._cancelButton.Alpha      = 0f;
                this._cancelButton.Visibility = ViewStates.Visible;

                this._cancelButton.Animate()
                    .SetDuration((long) Dimensions.LoginProgressCancelButtonFadeDuration.TotalMilliseconds)
                    .SetInterpolator(new AccelerateDecelerateInterpolator())
                    .Alpha(1f)
                    .WithLayer();
            }
            else
            {
                this._cancelButton.Animate()
                    .SetDuration((long) Dimensions.LoginProgressCancelButtonFadeDuration.TotalMilliseconds)
                    .SetInterpolator(new AccelerateDecelerateInterpolator())
                    .Alpha(0f)
                    .WithLayer()
                    .WithEndAction(new Runnable(() =>
                    {
                        _cancelButton.Visibility = ViewStates.Gone;
                    }));
            }
        }

        #endregion
    }
}
