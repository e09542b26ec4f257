/*
 * Hosts two alternative login layouts inside one inflated view. The first is a single first-time
 * form holding server, tenant, port, SSL, user name and password. The second is a regular pair of
 * server and credentials forms that a ViewFlipper flips between. IsFirstTimeLogin chooses which
 * layout is visible and which instances the public field properties return, so callers read or
 * bind through those properties. Enter and Done on certain fields click the login or
 * show-credentials button, and the back-to-introduction buttons run one shared command. These
 * listeners are added when the view attaches to a window and removed when it detaches.
 */
using System;
using Android.Animation;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget.Field;
using DorvaLin.Core.CrossApplication;
using DorvaLin.Core.DSL.ViewModel.Login;

namespace DorvaLin.Android.Core.Views.Login
{
    public class LoginForm : LinearLayout
    {
        #region Fields

        /// <summary>
        /// Flips between _credentialsForm as the front and _serverForm as the back. It is created
        /// in Init once the views have been stored.
        /// </summary>
        private ViewFlipper _viewFlipper;
        /// <summary>
        /// Each field exists twice, once in the regular forms and once in the first-time form. The
        /// matching Edit fields are the inner text views of those field views, used for focus, key
        /// handling and state saving.
        /// </summary>
        private StringFieldEditView _serverNormal;
        private StringFieldEditView _serverFirstTime;
        private TextView _serverNormalEdit;
        private TextView _serverFirstTimeEdit;
        private StringFieldEditView _tenantNormal;
        private StringFieldEditView _tenantFirstTime;
        private TextView _tenantNormalEdit;
        private TextView _tenantFirstTimeEdit;
        private IntegerFieldEditView _portNormal;
        private IntegerFieldEditView _portFirstTime;
        private TextView _portNormalEdit;
        private TextView _portFirstTimeEdit;
        private StringFieldEditView _userNameNormal;
        private StringFieldEditView _userNameFirstTime;
        private TextView _userNameNormalEdit;
        private TextView _userNameFirstTimeEdit;
        private StringFieldEditView _passwordNormal;
        private StringFieldEditView _passwordFirstTime;
        private TextView _passwordNormalEdit;
        private TextView _passwordFirstTimeEdit;
        private FocusableSwitch _sslSwitchNormal;
        private FocusableSwitch _sslSwitchFirstTime;
        private TextView _sslLabelFirstTime;
        private View _logInButtonNormal;
        private View _logInButtonFirstTime;
        private TextView _backToIntroductionCredentials;
        private TextView _backToIntroductionServer;
        private TextView _backToIntroductionFirstTime;

        private LinearLayout _firstTimeForm;
        private RelativeLayout _credentialsForm;
        private LinearLayout _serverForm;

        private string _backToIntroductionButtonCaption;
        private ViewStates _backToIntroductionButtonVisibility;

        private bool _isFirstTimeLogin;

        #endregion Fields

        #region Public interface

        /// <summary>
        /// Resolved on every access, so a caller that keeps the result still holds the old instance
        /// after IsFirstTimeLogin changes.
        /// </summary>
        public StringFieldEditView Server => IsFirstTimeLogin ? _serverFirstTime : _serverNormal;

        public StringFieldEditView Tenant => IsFirstTimeLogin ? _tenantFirstTime : _tenantNormal;

        public IntegerFieldEditView Port => IsFirstTimeLogin ? _portFirstTime : _portNormal;

        public StringFieldEditView UserName => IsFirstTimeLogin ? _userNameFirstTime : _userNameNormal;

        public StringFieldEditView Password => IsFirstTimeLogin ? _passwordFirstTime : _passwordNormal;

        public FocusableSwitch SslSwitch => IsFirstTimeLogin ? _sslSwitchFirstTime : _sslSwitchNormal;

        public View LoginButton => IsFirstTimeLogin ? _logInButtonFirstTime : _logInButtonNormal;

        public View ShowCredentialsButton { get; private set; }

        public View ShowSettingsButton { get; private set; }

        public string BackToIntroductionButtonCaption
        {
            get
            {
                return _backToIntroductionButtonCaption;
            }
            // Copies the caption into the back button of each of the three forms, so whichever
            // form is showing displays the same text.
            set
            {
                _backToIntroductionButtonCaption = value;
                _backToIntroductionCredentials.Text = _backToIntroductionButtonCaption;
                _backToIntroductionServer.Text = _backToIntroductionButtonCaption;
                _backToIntroductionFirstTime.Text = _backToIntroductionButtonCaption;
            }
        }

        public System.Windows.Input.ICommand BackToIntroductionButtonCommand { get; set; }

        public ViewStates BackToIntroductionButtonVisibility
        {
            get
            {
                return _backToIntroductionButtonVisibility;
            }
            set
            {
                // Applies the same visibility to all three back buttons, including those in hidden
                // forms, so switching forms keeps them consistent.
                _backToIntroductionButtonVisibility = value;
                _backToIntroductionCredentials.Visibility = _backToIntroductionButtonVisibility;
                _backToIntroductionServer.Visibility = _backToIntroductionButtonVisibility;
                _backToIntroductionFirstTime.Visibility = _backToIntroductionButtonVisibility;
            }
        }

        public bool IsFirstTimeLogin
        {
            get
            {
                return _isFirstTimeLogin;
            }
            set
            {
                // Returns early when the value is unchanged. Because the field starts false and
                // the form switch is not run during Init, the visibilities declared in the layout
                // stay in effect until the value first changes.
                if (_isFirstTimeLogin == value)
                {
                    return;
                }

                // Just switch the form.
                _isFirstTimeLogin = value;
                SwitchFoFirstTimeAndRegularLoginForms();
            }
        }

        private void SwitchFoFirstTimeAndRegularLoginForms()
        {
            if (_isFirstTimeLogin)
            {
                _credentialsForm.Visibility = ViewStates.Gone;
                _serverForm.Visibility = ViewStates.Gone;
                _firstTimeForm.Visibility = ViewStates.Visible;
                return;
            }

            _credentialsForm.Visibility = ViewStates.Visible;
            // The server form is made Invisible rather than Gone, so it keeps its layout space and
            // remains the hidden back side that the flipper makes visible during a flip.
            _serverForm.Visibility = ViewStates.Invisible;
            _firstTimeForm.Visibility = ViewStates.Gone;
        }

        #endregion Public interface

        #region Life cycle

        public LoginForm(Context context)
            : base(context)
        {
            Init(context);
        }

        public LoginForm(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Init(context);
        }

        public LoginForm(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Init(context);
        }

        private void Init(Context context)
        {
            // The layout must be inflated before any views are looked up, and the views must be
            // stored before the flipper receives the two regular forms.
            Inflate(context, Resource.Layout.Login_Common_Form, this);

            StoreViews();
            SetUpFields();

            _viewFlipper = new ViewFlipper(_credentialsForm, _serverForm, Context);
            Orientation = Orientation.Vertical;
        }

        private void StoreViews()
        {
            // Both form variants reuse the same view ids, so each lookup is scoped to its own
            // sub-form container; a lookup on the whole LoginForm would return only the first
            // match.
            _firstTimeForm = FindViewById<LinearLayout>(Resource.Id.LoginFirstTimeForm);
            _credentialsForm = FindViewById<RelativeLayout>(Resource.Id.LoginCredentialsForm);
            _serverForm = FindViewById<LinearLayout>(Resource.Id.LoginServerForm);

            _serverNormal = _serverForm.FindViewById<StringFieldEditView>(Resource.Id.Server);
            _serverFirstTime = _firstTimeForm.FindViewById<StringFieldEditView>(Resource.Id.Server);

            _serverNormalEdit = _serverNormal.ValueLabelContainerView.ValueView;
            _serverFirstTimeEdit = _serverFirstTime.ValueLabelContainerView.ValueView;

            _tenantNormal = _serverForm.FindViewById<StringFieldEditView>(Resource.Id.Tenant);
            _tenantFirstTime = _firstTimeForm.FindViewById<StringFieldEditView>(Resource.Id.Tenant);

            _tenantNormalEdit = _tenantNormal.ValueLabelContainerView.ValueView;
            _tenantFirstTimeEdit = _tenantFirstTime.ValueLabelContainerView.ValueView;

            _portNormal = _serverForm.FindViewById<IntegerFieldEditView>(Resource.Id.Port);
            _portFirstTime = _firstTimeForm.FindViewById<IntegerFieldEditView>(Resource.Id.Port);

            _portNormalEdit = _portNormal.ValueLabelContainerView.ValueView;
            _portFirstTimeEdit = _portFirstTime.ValueLabelContainerView.ValueView;

            _sslSwitchNormal = _serverForm.FindViewById<FocusableSwitch>(Resource.Id.SSLSwitch);
            _sslSwitchFirstTime = _firstTimeForm.FindViewById<FocusableSwitch>(Resource.Id.SSLSwitch);
            _sslLabelFirstTime = _firstTimeForm.FindViewById<TextView>(Resource.Id.SSLInputLabel);

            _userNameNormal = _credentialsForm.FindViewById<StringFieldEditView>(Resource.Id.UserName);
            _userNameFirstTime = _firstTimeForm.FindViewById<StringFieldEditView>(Resource.Id.UserName);

            _userNameNormalEdit = _userNameNormal.ValueLabelContainerView.ValueView;
            _userNameFirstTimeEdit = _userNameFirstTime.ValueLabelContainerView.ValueView;

            _passwordNormal = _credentialsForm.FindViewById<StringFieldEditView>(Resource.Id.Password);
            _passwordFirstTime = _firstTimeForm.FindViewById<StringFieldEditView>(Resource.Id.Password);

            _passwordNormalEdit = _passwordNormal.ValueLabelContainerView.ValueView;
            _passwordFirstTimeEdit = _passwordFirstTime.ValueLabelContainerView.ValueView;

            _logInButtonNormal = _credentialsForm.FindViewById<View>(Resource.Id.LoginButton);
            _logInButtonFirstTime = _firstTimeForm.FindViewById<View>(Resource.Id.LoginButton);

            _backToIntroductionCredentials = _credentialsForm.FindViewById<TextView>(Resource.Id.BackToIntroductionButton);
            _backToIntroductionServer = _serverForm.FindViewById<TextView>(Resource.Id.BackToIntroductionButton);
            _backToIntroductionFirstTime = _firstTimeForm.FindViewById<TextView>(Resource.Id.BackToIntroductionButton);

            // These two buttons exist only in the regular forms and are not switched by
            // IsFirstTimeLogin.
            ShowCredentialsButton = _serverForm.FindViewById<View>(Resource.Id.LoginFormOKButton);
            ShowSettingsButton = _credentialsForm.FindViewById<View>(Resource.Id.LoginFormSettingsButton);
        }

        private void SetUpFields()
        {
            _passwordNormal.ValueLabelContainerView.SwitchToPasswordTextInputType();
            _passwordFirstTime.ValueLabelContainerView.SwitchToPasswordTextInputType();

            // Five characters are enough for any port number up to 65535.
            _portNormal.ValueLabelContainerView.SetMaxLenght(5);
            _portNormal.ValueLabelContainerView.SwitchToNumberInputType(false, false);
            _portFirstTime.ValueLabelContainerView.SetMaxLenght(5);
            _portFirstTime.ValueLabelContainerView.SwitchToNumberInputType(false, false);

            // Turning off state saving stops these text views from saving and restoring their own
            // text with the activity state, so their content comes only from whoever sets the
            // field values.
            _userNameNormalEdit.SaveEnabled = false;
            _userNameFirstTimeEdit.SaveEnabled = false;

            _passwordNormalEdit.SaveEnabled = false;
            _passwordFirstTimeEdit.SaveEnabled = false;

            _serverNormalEdit.SaveEnabled = false;
            _serverFirstTimeEdit.SaveEnabled = false;

            _tenantNormalEdit.SaveEnabled = false;
            _tenantFirstTimeEdit.SaveEnabled = false;

            _portNormalEdit.SaveEnabled = false;
            _portFirstTimeEdit.SaveEnabled = false;
        }

        #endregion Life cycle

        public void StartFlipCardAnimation()
        {
            // Does nothing in first-time mode, where both regular forms are Gone and only the
            // first-time form is shown.
            if (IsFirstTimeLogin)
            {
                return;
            }

            _viewFlipper.Flip();
        }

        public ViewFlipper GetFlipCardAnimation()
        {
            return _viewFlipper;
        }

        public void SetFocusOnForm(LoginFormStates loginFormState)
        {
            GetCurrentEdit(loginFormState).RequestFocus();
        }

        /// <summary>
        /// In first-time mode the tenant field always gets focus, whatever state is passed.
        /// Otherwise CredentialsForm selects the user name field and any other state selects the
        /// server field.
        /// </summary>
        private View GetCurrentEdit(LoginFormStates loginFormState)
        {
            if (IsFirstTimeLogin)
            {
                return _tenantFirstTimeEdit;
            }
            else if (loginFormState == LoginFormStates.CredentialsForm)
            {
                return _userNameNormalEdit;
            }
            else
            {
                return _serverNormalEdit;
            }
        }

        #region Event listeners

        /// <summary>
        /// Adding the handlers here and removing them on detach means a detach followed by a
        /// re-attach does not subscribe them twice.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            RegisterEventListeners();
        }

        protected override void OnDetachedFromWindow()
        {
            // The flipper's animator handlers are removed before the base detach runs; the form's
            // own key and click listeners are removed after it.
            _viewFlipper.DetachedFromWindow();
            base.OnDetachedFromWindow();
            UnRegisterEventListeners();
        }

        private void RegisterEventListeners()
        {
            // The regular password field and the first-time port field submit the login. The
            // regular port field instead clicks ShowCredentialsButton.
            _passwordNormalEdit.KeyPress += PerformLoginOnEnter;
            _passwordNormalEdit.EditorAction += PerformLogInOnDone;

            _portNormalEdit.KeyPress += PerformShowCredentialsOnEnter;
            _portNormalEdit.EditorAction += PerformShowCredentialsOnDone;

            _portFirstTimeEdit.KeyPress += PerformLoginOnEnter;
            _portFirstTimeEdit.EditorAction += PerformLogInOnDone;

            _backToIntroductionCredentials.Click += ExecuteBackToIntroductionPageCommand;
            _backToIntroductionServer.Click += ExecuteBackToIntroductionPageCommand;
            _backToIntroductionFirstTime.Click += ExecuteBackToIntroductionPageCommand;
        }

        private void UnRegisterEventListeners()
        {
            _passwordNormalEdit.KeyPress -= PerformLoginOnEnter;
            _passwordNormalEdit.EditorAction -= PerformLogInOnDone;

            _portNormalEdit.KeyPress -= PerformShowCredentialsOnEnter;
            _portNormalEdit.EditorAction -= PerformShowCredentialsOnDone;

            _portFirstTimeEdit.KeyPress -= PerformLoginOnEnter;
            _portFirstTimeEdit.EditorAction -= PerformLogInOnDone;

            _backToIntroductionCredentials.Click -= ExecuteBackToIntroductionPageCommand;
            _backToIntroductionServer.Click -= ExecuteBackToIntroductionPageCommand;
            _backToIntroductionFirstTime.Click -= ExecuteBackToIntroductionPageCommand;
        }

        private void PerformLoginOnEnter(object sender, KeyEventArgs keyEventArgs)
        {
            if (keyEventArgs.KeyCode == Keycode.Enter)
            {
                // The button is clicked only on key down, but both down and up are marked handled
                // so the text view never receives the Enter itself. Any other key is left
                // unhandled so normal typing goes through.
                if (keyEventArgs.Event.Action == KeyEventActions.Down)
                {
                    // LoginButton goes through IsFirstTimeLogin, so the button of the visible form
                    // is the one clicked.
                    LoginButton.PerformClick();
                }
                keyEventArgs.Handled = true;
            }
            else
            {
                keyEventArgs.Handled = false;
            }
        }

        /// <summary>
        /// Handles the soft keyboard's Done action; every other IME action is left unhandled and
        /// gets the default behaviour.
        /// </summary>
        private void PerformLogInOnDone(object sender, TextView.EditorActionEventArgs editorActionEventArgs)
        {
            if (editorActionEventArgs.ActionId == ImeAction.Done)
            {
                LoginButton.PerformClick();
                editorActionEventArgs.Handled = true;
            }
            else
            {
                editorActionEventArgs.Handled = false;
            }
        }

        /// <summary>
        /// Handles Enter the same way as PerformLoginOnEnter, but clicks ShowCredentialsButton
        /// instead.
        /// </summary>
        private void PerformShowCredentialsOnEnter(object sender, KeyEventArgs keyEventArgs)
        {
            if (keyEventArgs.KeyCode == Keycode.Enter)
            {
                if (keyEventArgs.Event.Action == KeyEventActions.Down)
                {
                    ShowCredentialsButton.PerformClick();
                }
                keyEventArgs.Handled = true;
            }
            else
            {
                keyEventArgs.Handled = false;
            }
        }

        /// <summary>
        /// The Done counterpart of PerformShowCredentialsOnEnter.
        /// </summary>
        private void PerformShowCredentialsOnDone(object sender, TextView.EditorActionEventArgs editorActionEventArgs)
        {
            if (editorActionEventArgs.ActionId == ImeAction.Done)
            {
                ShowCredentialsButton.PerformClick();
                editorActionEventArgs.Handled = true;
            }
            else
            {
                editorActionEventArgs.Handled = false;
            }
        }

        /// <summary>
        /// Shared by all three back buttons. It does nothing when no command is set, and otherwise
        /// runs the command with a null parameter.
        /// </summary>
        private void ExecuteBackToIntroductionPageCommand(object sender, EventArgs e)
        {
            if (BackToIntroductionButtonCommand != null)
            {
                BackToIntroductionButtonCommand.Execute(null);
            }
        }

        #endregion Event listeners
    }
}
