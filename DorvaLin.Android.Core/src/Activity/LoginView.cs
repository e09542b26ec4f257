/*
 * Hosts the login screen as an Android LinearLayout bound to a LoginViewModel through MvvmCross.
 * The constructor inflates the layout, caches child views, picks a phone or tablet screen
 * arranger, fills a table of state-change actions, hooks listeners and creates bindings, then
 * tells the view model binding is done. After that the view model drives the view through bound
 * properties: a new LoginFormState runs the matching action, IsLoggedIn true closes the activity,
 * a non-empty ErrorMessage opens a dialog and LockRotation pins the orientation. Changing
 * IsFirstTimeLogin tears down bindings and listeners and rebuilds them around the arranger update.
 */
using System;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Droid;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Arranger;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Login;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Platform;
using DorvaLin.Core.DSL.ViewModel.Login;

namespace DorvaLin.Android.Core.Activity
{
    /// <summary>
    /// Takes true when the soft keyboard became visible and false when it was hidden, the same
    /// shape as the OnKeyboardVisibilityChanged handler below.
    /// </summary>
    public delegate void OnKeyboardVisibilityChanged(bool visibility);

    public class LoginView : LinearLayout, IMvxBindingContextOwner
    {
        private readonly LoginViewModel _dataContext;
        

        /// <summary>
        /// Maps (from, to) state pairs to actions; filled once in DefineStateTransitions and
        /// consulted by the LoginFormState setter.
        /// </summary>
        private readonly StateTransitions _stateTransitions = new StateTransitions();

        private IScreenArranger _screenArranger;
        
        private View _topPlaceHolderView;
        private View _progressIndicator;
        private HeroStretchMode _heroImageStretchMode;
        private bool _lockRotation;
        private LoginFormStates _loginFormState;
        private bool _isLoggedIn;
        private LinearLayout _cancellableNotification;
        private View _cancellableNotificationButton;
        private View _loginFormLogo;
        private bool _isFirstTimeLogin;

        /// <summary>
        /// Order matters: StoreViews must run before the arranger, listeners and bindings, because
        /// they all read the cached views. OnViewBindingDone comes last, so the view model only
        /// acts once every binding is in place.
        /// </summary>
        public LoginView(Context context, LoginViewModel viewModel) : base(context, null, Resource.Attribute.LoginLayoutAttribute)
        {
            _dataContext = viewModel;
            Inflate(context, Resource.Layout.Login, this);

            // The cast throws InvalidCastException unless the view is created from an
            // XActivityBase.
            Activity = (XActivityBase) context;

            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);

            SetOrientation();
            StoreViews();
            CreateScreenArranger();
            _screenArranger.OnCreate();

            // Transitions such as animations and visibility changes
            DefineStateTransitions();
            RegisterEventListeners();
            CreateBindings();

            _dataContext.OnViewBindingDone();
        }

        private void SetOrientation()
        {
            // Tablets place the decoration beside the form, while phones stack them.
            Orientation = Resources.GetBoolean(Resource.Boolean.isTablet)
                ? Orientation.Horizontal
                : Orientation.Vertical;
        }

        /// <summary>
        /// The arranger is destroyed and recreated so that it lays the screen out again for the new
        /// configuration.
        /// </summary>
        protected override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            _screenArranger.OnDestroy();
            _screenArranger.OnCreate();
        }

        public IMvxBindingContext BindingContext { get; set; }

        public XActivityBase Activity { get; set; }

        public LoginForm LoginForm { get; private set; }
        public View Casimir { get; private set; }
        public TextView VersionField { get; private set; }
        
        public View DecorationView { get; set; }
        public ImageView DecorationHeroImageView { get; set; }
        public View DecorationTextView { get; set; }
        public View Scroll { get; set; }

        /// <summary>
        /// The setter applies padding and scale type before storing the value, so the image already
        /// matches the new mode when it is read back.
        /// </summary>
        public HeroStretchMode HeroImageStretchMode
        {
            get { return _heroImageStretchMode; }
            set
            {
                CalculateHeroImageScaleAndPadding(value);
                _heroImageStretchMode = value;
            }
        }

        /// <summary>
        /// IN_AVAILABLE_SPACE pads the hero image and fits it whole with CenterInside; every other
        /// mode removes padding and uses CenterCrop, which fills the view and crops the overflow.
        /// The null-conditional calls cover layouts that have no hero image view.
        /// </summary>
        private void CalculateHeroImageScaleAndPadding(HeroStretchMode stretchMode)
        {
            if (stretchMode == HeroStretchMode.IN_AVAILABLE_SPACE)
            {
                var logoPadding = Context.GetPixelDimension(Resource.Attribute.LoginDecorationLogoPadding);
                DecorationHeroImageView?.SetPadding(logoPadding, logoPadding, logoPadding, logoPadding);
                DecorationHeroImageView?.SetScaleType(ImageView.ScaleType.CenterInside);
            }
            else
            {
                DecorationHeroImageView?.SetPadding(0, 0, 0, 0);
                DecorationHeroImageView?.SetScaleType(ImageView.ScaleType.CenterCrop);
            }
        }

        public bool LockRotation
        {
            get { return _lockRotation; }
            set
            {
                _lockRotation = value;
                SetOrientationLockTo(value);
            }
        }

        /// <summary>
        /// The new state is stored before the transition runs, so actions that read LoginFormState,
        /// such as DoFlipCardAnimation, see the target state and not the old one.
        /// </summary>
        public LoginFormStates LoginFormState
        {
            get { return _loginFormState; }
            set
            {
                var oldFormState = _loginFormState;
                _loginFormState = value;
                _stateTransitions.DoTransitionBetween(oldFormState, _loginFormState);
            }
        }

        /// <summary>
        /// Only true has an effect, finishing the activity; false is just stored.
        /// </summary>
        public bool IsLoggedIn
        {
            get { return _isLoggedIn; }
            set
            {
                _isLoggedIn = value;
                if (_isLoggedIn)
                {
                    Activity.Finish();
                    // This call comes right after Finish so that the custom enter and exit
                    // animations replace the default activity-closing animation.
                    Activity.OverridePendingTransition(Resource.Animation.in_anim, Resource.Animation.out_anim);
                }
            }
        }

        /// <summary>
        /// The getter always returns empty, so this property only serves as a one-way target for
        /// showing errors; null or empty values open nothing.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return string.Empty;
            }
            set { ShowErrorDialog(value); }
        }

        public ICommand ErrorMessageDismissCommand => _dataContext?.ErrorMessageDismissCommand;

        /// <summary>
        /// Pressing OK, pressing back or touching outside the dialog all dismiss it, and each path
        /// runs the dismiss listener. That listener disposes the builder and runs
        /// ErrorMessageDismissCommand when it can execute.
        /// </summary>
        private void ShowErrorDialog(string errorMessage)
        {
            if (String.IsNullOrEmpty(errorMessage))
                return;

            var alert = new AlertDialog.Builder(Activity);
            alert.SetTitle(Strings.ErrorTitleLoginError);
            alert.SetMessage(errorMessage);
            // The null handler from DoNothing makes OK simply close the dialog, leaving all
            // follow-up work to the dismiss listener.
            alert.SetPositiveButton(Strings.DialogOkButtonText, DoNothing());
            alert.SetOnDismissListener(new OnDismissListener(() =>
            {
                alert.Dispose();
                if (ErrorMessageDismissCommand.CanExecute(null))
                {
                    ErrorMessageDismissCommand.Execute(null);
                }
            }));
            var dialog = alert.Create();
            dialog.SetCanceledOnTouchOutside(true);
            dialog.Show();
        }

        /// <summary>
        /// Locking picks the sensor variant of the current orientation, so the device can still
        /// turn 180 degrees but not switch between portrait and landscape. An orientation that is
        /// neither falls back to Nosensor. Unlocking restores Sensor.
        /// </summary>
        private void SetOrientationLockTo(bool locked)
        {
            if (locked)
            {
                if (Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape)
                {
                    Activity.RequestedOrientation = global::Android.Content.PM.ScreenOrientation.SensorLandscape;
                }
                else if (Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Portrait)
                {
                    Activity.RequestedOrientation = global::Android.Content.PM.ScreenOrientation.SensorPortrait;
                }
                else
                {
                    Activity.RequestedOrientation = global::Android.Content.PM.ScreenOrientation.Nosensor;
                }
            }
            else
            {
                Activity.RequestedOrientation = global::Android.Content.PM.ScreenOrientation.Sensor;
            }
        }

        /// <summary>
        /// Wraps a C# Action as an Android dismiss listener; deriving from Java.Lang.Object lets it
        /// be handed to the Android dialog API.
        /// </summary>
        private sealed class OnDismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
        {
            private readonly Action _action;
            public OnDismissListener(Action action)
            {
                _action = action;
            }

            public void OnDismiss(IDialogInterface dialog)
            {
                _action();
            }
        }

        private EventHandler<DialogClickEventArgs> DoNothing()
        {
            return null;
        }

        /// <summary>
        /// Setting the same value again returns early and skips the rebuild. Bindings and listeners
        /// are removed before the form and arranger change, and re-added afterwards, so nothing
        /// fires against a half-updated form. Unregistering first also keeps RegisterEventListeners
        /// from attaching each handler twice.
        /// </summary>
        public bool IsFirstTimeLogin
        {
            get { return _isFirstTimeLogin; }
            set
            {
                if (_isFirstTimeLogin == value)
                    return;

                ClearAllBindingsAndSubBindings();
                UnregisterEventListeners();
                _isFirstTimeLogin = value;

                LoginForm.IsFirstTimeLogin = _isFirstTimeLogin;
                _screenArranger.FirstTimeLoginChanged();

                RegisterEventListeners();
                CreateBindings();
            }
        }

        /// <summary>
        /// Each form field holds its own bindings, so clearing the view's BindingContext alone
        /// would leave them attached.
        /// </summary>
        private void ClearAllBindingsAndSubBindings()
        {
            BindingContext.ClearAllBindings();
            LoginForm.UserName.ClearAllBindings();
            LoginForm.Password.ClearAllBindings();
            LoginForm.Server.ClearAllBindings();
            LoginForm.Tenant.ClearAllBindings();
            LoginForm.Port.ClearAllBindings();
        }

        /// <summary>
        /// Some IDs exist only in certain layouts: DecorationHeroImageView and DecorationTextView
        /// are null-checked before binding.
        /// </summary>
        private void StoreViews()
        {
            _progressIndicator = FindViewById<View>(Resource.Id.LoginProgressBar);
            _cancellableNotificationButton = FindViewById<View>(Resource.Id.LoginCancellableNotificationButton);
            _cancellableNotification = FindViewById<LinearLayout>(Resource.Id.LoginCancellableNotification);
            _loginFormLogo = FindViewById<View>(Resource.Id.AppNameImage);
            _topPlaceHolderView = FindViewById<View>(Resource.Id.LoginPlaceHolderTop);
            LoginForm = FindViewById<LoginForm>(Resource.Id.LoginForm);
            Casimir = FindViewById<View>(Resource.Id.Casimir);
            VersionField = FindViewById<TextView>(Resource.Id.VersionNumber);
            DecorationView = FindViewById<View>(Resource.Id.LoginDecoration);
            DecorationHeroImageView = FindViewById<ImageView>(Resource.Id.LoginDecorationHeroImage);
            DecorationTextView = FindViewById<View>(Resource.Id.LoginDecorationText);
            Scroll = FindViewById<View>(Resource.Id.FormAndVersionNumberContainer);
        }

        /// <summary>
        /// This uses the same isTablet flag as SetOrientation, so the arranger matches the
        /// orientation chosen for this device.
        /// </summary>
        private void CreateScreenArranger()
        {
            if (Resources.GetBoolean(Resource.Boolean.isTablet))
            {
                _screenArranger = new LargeScreenArranger(this);
            }
            else
            {
                _screenArranger = new SmallScreenArranger(this);
            }
        }

        /// <summary>
        /// Only the listed from-to pairs have actions. Actions that start from ProgressIndicator or
        /// PopUpMessage, except PopUpMessage to LoginForm, are wrapped in RunOnUiThread, so their
        /// view changes run on the UI thread whichever thread set the state.
        /// </summary>
        private void DefineStateTransitions()
        {
            _stateTransitions.AddTransition(LoginFormStates.LoginForm, LoginFormStates.LoginFormFirstTime,
                () => DoFlipCardAnimation());
            _stateTransitions.AddTransition(LoginFormStates.LoginFormFirstTime, LoginFormStates.LoginForm,
                () => DoFlipCardAnimation());
            _stateTransitions.AddTransition(LoginFormStates.IntroductionPageFirstTime, LoginFormStates.LoginForm,
                () => DoFadeInAnimationFromState(LoginFormStates.IntroductionPageFirstTime));
            _stateTransitions.AddTransition(LoginFormStates.LoginForm, LoginFormStates.ProgressIndicator,
                () => HideKeyboardThenShowLoadingIndicator());
            _stateTransitions.AddTransition(LoginFormStates.LoginFormFirstTime, LoginFormStates.ProgressIndicator,
                () => HideKeyboardThenShowLoadingIndicator());
            _stateTransitions.AddTransition(LoginFormStates.ProgressIndicator, LoginFormStates.PopUpMessagesFirstTime,
                () => Activity.RunOnUiThread(() => HideLoadingIndicator()));
            _stateTransitions.AddTransition(LoginFormStates.PopUpMessagesFirstTime, LoginFormStates.LoginForm,
                () => DoFadeInAnimationFromState(LoginFormStates.PopUpMessagesFirstTime));
            _stateTransitions.AddTransition(LoginFormStates.ProgressIndicator, LoginFormStates.PopUpMessage,
                () => Activity.RunOnUiThread(() => ShowPopUpMessage()));
           
            // Coming back from a pop-up message hides both the progress indicator and the
            // notification before the form fades in.
            _stateTransitions.AddTransition(LoginFormStates.PopUpMessage, LoginFormStates.LoginForm,
                () => HideLoadingIndicatorAndDoFadeInAnimation());

            _stateTransitions.AddTransition(LoginFormStates.PopUpMessage, LoginFormStates.PopUpMessagesFirstTime,
                 () => Activity.RunOnUiThread(() => HideLoadingIndicator()));
        }

        private void HideLoadingIndicatorAndDoFadeInAnimation()
        {
            HideLoadingIndicator();
            DoFadeInAnimationFromState(LoginFormStates.PopUpMessage);
        }

        private void ShowPopUpMessage()
        {
            // The notification view is looked up again here rather than relying only on the
            // reference cached by StoreViews.
            _cancellableNotification = FindViewById<LinearLayout>(Resource.Id.LoginCancellableNotification);
            _cancellableNotification.Visibility = ViewStates.Visible;
        }

        private void RegisterEventListeners()
        {
            LoginForm.LoginButton.Click += OnLoginButtonClicked;
            DecorationView.Click += OnDecorationViewClick;
            Activity.KeyboardVisibilityChanged += OnKeyboardVisibilityChanged;
        }

        /// <summary>
        /// Focus is placed according to the already-updated LoginFormState.
        /// </summary>
        private void DoFlipCardAnimation()
        {
            LoginForm.StartFlipCardAnimation();
            LoginForm.SetFocusOnForm(LoginFormState);
        }

        /// <summary>
        /// The placeholder is stretched back to a weight of 1 before the form reappears. The logo
        /// fades in as well only when coming from the first-time introduction page.
        /// </summary>
        private void DoFadeInAnimationFromState(LoginFormStates fromState)
        {
            SetTopPlaceHolderViewHeightToStretch();
            LoginForm.Visibility = ViewStates.Visible;

            var animation = new FadeInAnimation();

            animation.Animate(new View[] {LoginForm});

            if (fromState == LoginFormStates.IntroductionPageFirstTime)
            {
                animation.Animate(new View[] {_loginFormLogo});
            }

            animation.Start();
        }

        private void HideKeyboardThenShowLoadingIndicator()
        {
            Activity.HideKeyboard();
            ShowLoadingIndicator();
        }

        /// <summary>
        /// The placeholder is frozen at its current pixel height before the form is hidden, so the
        /// space above the progress indicator keeps its height; for example, a placeholder measured
        /// at 240 px gets height 240 and weight 0.
        /// </summary>
        private void ShowLoadingIndicator()
        {
            SetTopPlaceHolderViewHeightToFix();
            LoginForm.Visibility = ViewStates.Gone;
            _progressIndicator.Visibility = ViewStates.Visible;
        }

        private void SetTopPlaceHolderViewHeightToStretch()
        {
            // Height 0 with weight 1 lets the LinearLayout give the placeholder a share of the
            // leftover space.
            SetTopPlaceHolderViewHeight(0, 1);
        }

        private void SetTopPlaceHolderViewHeightToFix()
        {
            var height = _topPlaceHolderView.Height;
            SetTopPlaceHolderViewHeight(height, 0);
        }

        private void SetTopPlaceHolderViewHeight(int height, int weight)
        {
            // The cast assumes the placeholder's parent is a LinearLayout, so its layout params
            // are LinearLayout.LayoutParams.
            var topPaceHolderViewLayoutParams = (LinearLayout.LayoutParams) _topPlaceHolderView.LayoutParameters;
            topPaceHolderViewLayoutParams.Height = height;
            topPaceHolderViewLayoutParams.Weight = weight;
            _topPlaceHolderView.RequestLayout();
        }

        private void HideLoadingIndicator()
        {
            _progressIndicator.Visibility = ViewStates.Gone;
            _cancellableNotification.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// A new binding context is created on each call, and this method runs again after
        /// IsFirstTimeLogin changes.
        /// </summary>
        private void CreateBindings()
        {
            BindingContext = new MvxBindingContext(_dataContext);
            
            LoginForm.UserName.SetBindings(_dataContext.UsernameViewModel);
            LoginForm.Password.SetBindings(_dataContext.PasswordViewModel);
            LoginForm.Server.SetBindings(_dataContext.ServerViewModel);
            LoginForm.Tenant.SetBindings(_dataContext.TenantViewModel);
            LoginForm.Port.SetBindings(_dataContext.PortViewModel);


            var loginFormBindingSet = this.CreateBindingSet<LoginView, LoginViewModel>();
            // The login button also has OnLoginButtonClicked attached as a handler, so a click
            // both runs LoginCommand and hides the keyboard.
            loginFormBindingSet.Bind(LoginForm.LoginButton).For("Click").To(vm => vm.LoginCommand);
            loginFormBindingSet.Bind(LoginForm.SslSwitch).For(f => f.Checked).To(vm => vm.Ssl).TwoWay();
            loginFormBindingSet.Bind(this).For(t => t.IsLoggedIn).To(vm => vm.IsLoggedIn);
            loginFormBindingSet.Bind(this).For(t => t.ErrorMessage).To(vm => vm.ErrorMessage);
            loginFormBindingSet.Bind(this).For(t => t.LockRotation).To(vm => vm.LockRotation);

            loginFormBindingSet.Bind(LoginForm.ShowCredentialsButton).For("Click")
                .To(viewModel => viewModel.ToggleFormsCommand);
            loginFormBindingSet.Bind(LoginForm.ShowSettingsButton).For("Click")
                .To(viewModel => viewModel.ToggleFormsCommand);

            loginFormBindingSet.Bind(_cancellableNotificationButton).For("Click")
                .To(viewModel => viewModel.CancelLoginCommand);

             // The optional decoration views are bound only when the layout contains them.
             if (DecorationHeroImageView != null)
            {
                loginFormBindingSet.Bind(DecorationHeroImageView).For("CrossImage")
                    .To(viewModel => viewModel.HeroImage).OneWay();
                loginFormBindingSet.Bind(this).For(v => v.HeroImageStretchMode)
                    .To(vm => vm.HeroStretchMode).OneWay();
                // The Visibility converter hides the hero image when there is none, and the text
                // view uses the inverted converter, so exactly one of the two shows.
                loginFormBindingSet.Bind(DecorationHeroImageView).For(v => v.Visibility)
                    .To(vm => vm.HasHeroImage).WithConversion("Visibility").OneWay();
            }

            if (DecorationTextView != null)
            {
                loginFormBindingSet.Bind(DecorationTextView).For(v => v.Visibility)
                    .To(vm => vm.HasHeroImage).WithConversion("InvertedVisibility").OneWay();
            }

            loginFormBindingSet.Bind(_loginFormLogo).For("CrossImage")
                .To(viewModel => viewModel.LogoImage).OneWay();

            // This one-way binding from the view model is what triggers the transition table
            // through the LoginFormState setter.
            loginFormBindingSet.Bind(this).For(t => t.LoginFormState)
                .To(viewModel => viewModel.LoginFormState).OneWay();

            //Introduction Page button
            loginFormBindingSet.Bind(LoginForm).For(v => v.BackToIntroductionButtonCaption)
                .To(vm => vm.BackToIntroductionPageCaption).OneWay();
            loginFormBindingSet.Bind(LoginForm).For(v => v.BackToIntroductionButtonCommand)
                .To(vm => vm.BackToIntroductionPageOnClick).OneWay();
            loginFormBindingSet.Bind(LoginForm).For(v => v.BackToIntroductionButtonVisibility)
                .To(vm => vm.BackToIntroductionPageButtonIsVisible)
                .WithConversion("Visibility").OneWay();

            loginFormBindingSet.Bind(VersionField).For(f => f.Text).To(vm => vm.VersionNumber);

            loginFormBindingSet.Apply();
        }

        private void OnLoginButtonClicked(object o, EventArgs e)
        {
            Activity.HideKeyboard();
        }

        private void OnDecorationViewClick(object sender, EventArgs e)
        {
            Activity.HideKeyboard();
        }

        /// <summary>
        /// When the keyboard is hidden, focus is cleared from the username and password fields
        /// before the arranger adjusts the layout.
        /// </summary>
        public void OnKeyboardVisibilityChanged(bool isKeybordVisible)
        {
            if (!isKeybordVisible)
            {
                LoginForm.UserName.ClearFocus();
                LoginForm.Password.ClearFocus();
            }

            _screenArranger.OnKeyboardVisibilityChanged(isKeybordVisible);
        }

        /// <summary>
        /// The arranger is destroyed and the handlers removed before the base detach runs.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            _screenArranger.OnDestroy();
            UnregisterEventListeners();
            base.OnDetachedFromWindow();
        }

        /// <summary>
        /// These must mirror RegisterEventListeners exactly, so that removing them matches each
        /// handler that was added.
        /// </summary>
        private void UnregisterEventListeners()
        {
            LoginForm.LoginButton.Click -= OnLoginButtonClicked;
            DecorationView.Click -= OnDecorationViewClick;
            Activity.KeyboardVisibilityChanged -= OnKeyboardVisibilityChanged;
        }
    }
}
