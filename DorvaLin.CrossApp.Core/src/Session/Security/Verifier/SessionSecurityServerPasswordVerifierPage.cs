/*
 * Asks for the server password and checks it through ISessionServerPasswordVerifier. A correct
 * password closes the page with Success. Each wrong one marks the input as in error, shows a
 * message and increments a failure counter, and the third failure reveals a logout link with its
 * spacer. The logout link asks for confirmation and then closes the page with Logout.
 * CreateContent creates the controls and stores them in fields that the event handlers and
 * Continue use, so those handlers rely on the content having been enumerated first. OnUnload
 * detaches the handlers and commands and clears the fields.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.Standard;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.CrossApp.Core.Pages;
using DorvaLin.CrossApp.Core.Pages.Controls;
using DorvaLin.CrossApp.Core.Services;

namespace DorvaLin.CrossApp.Core.Session.Security.Verifier
{
    public class SessionSecurityServerPasswordVerifierPage : CrossAppControlPage<SessionSecurityVerificationResult>
    {
        /// <summary>
        /// Number of wrong passwords before logout is offered. With 3, the first two failures show
        /// only the error, and the third also reveals the logout link.
        /// </summary>
        private const int MAX_FAILED_VERIFICATIONS = 3;

        private readonly ICrossAppControlFactory _crossAppControlFactory;
        private readonly ICrossControlFactory _crossControlFactory;
        private readonly ISessionServerPasswordVerifier _serverPasswordVerifier;
        private readonly IDialogManager _dialogManager;
        private readonly ISessionOwner _sessionOwner;

        private ICrossAppPasswordInputControl _passwordInputControl;
        private ICrossAppLabelControl _errorLabelControl;
        private ICrossSpacerControl _logoutSpacerControl;
        private ICrossAppButtonControl _continueButtonControl;
        private ICrossAppLinkControl _logoutLinkControl;

        /// <summary>
        /// This counter only increases in this class. Nothing here resets it, because a correct
        /// password closes the page instead.
        /// </summary>
        private int _failedVerifications;

        /// <summary>
        /// Focus goes to the password input. This field stays null until CreateContent has been
        /// enumerated past CreatePasswordInput.
        /// </summary>
        public override ICrossControl DefaultFocusedControl => _passwordInputControl;

        internal SessionSecurityServerPasswordVerifierPage(ICrossAppControlFactory crossAppControlFactory,
                                                           ICrossControlFactory crossControlFactory,
                                                           ISessionServerPasswordVerifier serverPasswordVerifier,
                                                           IDialogManager dialogManager,
                                                           ISessionOwner sessionOwner)
        {
            _crossAppControlFactory = crossAppControlFactory;
            _crossControlFactory = crossControlFactory;
            _serverPasswordVerifier = serverPasswordVerifier;
            _dialogManager = dialogManager;
            _sessionOwner = sessionOwner;
        }

        public override IEnumerable<ICrossControl> CreateContent()
        {
            yield return CreateLogo();
            yield return CreateSpacer(24);

            yield return CreateTitle();
            yield return CreateSpacer(24);

            yield return CreatePasswordInput();
            yield return CreateSpacer(12);
            yield return CreateError();
            yield return CreateSpacer(20);

            yield return CreateContinueButton();

            // The spacer is kept in a field so that Continue can show it together with the logout
            // link. It starts hidden, matching the link's initial state.
            _logoutSpacerControl = CreateSpacer(12, false);
            yield return _logoutSpacerControl;
            yield return CreateLogoutButton();
        }

        private ICrossControl CreateLogo()
        {
            return _crossAppControlFactory.CreateLogo();
        }

        private ICrossSpacerControl CreateSpacer(int height, bool visible = true)
        {
            var result = _crossControlFactory.CreateSpacer();
            result.Height = new CrossDimension(height);
            result.Visible = visible;
            return result;
        }

        private ICrossControl CreateTitle()
        {
            var result = _crossAppControlFactory.CreateTitleWithIcon();
            result.Text = Strings.SecurityVerificationServerPasswordTitle;
            result.Icon = CrossImage.FromResource("security_lock_small");
            return result;
        }

        private ICrossControl CreatePasswordInput()
        {
            _passwordInputControl = _crossAppControlFactory.CreatePasswordInput();
            _passwordInputControl.TogglePasswordVisibilityLabel = Strings.PasswordToggleVisibilityCheckboxLabel;
            _passwordInputControl.PasswordChanged += OnPasswordChanged;
            _passwordInputControl.Finished += OnPasswordFinished;
            return _passwordInputControl;
        }

        private ICrossControl CreateError()
        {
            _errorLabelControl = _crossAppControlFactory.CreateLabel();
            _errorLabelControl.Font = CrossFont.Create(CrossFontSize.Tiny);
            _errorLabelControl.TextColor = Colors.AppControlInputErrorColor;
            // The cleared state of the error label is a single space, and OnPasswordChanged
            // restores that same value.
            _errorLabelControl.Text = " ";
            return _errorLabelControl;
        }

        private ICrossControl CreateContinueButton()
        {
            _continueButtonControl = _crossAppControlFactory.CreateButton();
            _continueButtonControl.Caption = Strings.SecurityVerificationServerPasswordContinueButton;
            _continueButtonControl.Command = new SimpleCommand(Continue);
            return _continueButtonControl;
        }

        private ICrossControl CreateLogoutButton()
        {
            _logoutLinkControl = _crossAppControlFactory.CreateLink();
            _logoutLinkControl.Caption = Strings.LogoutButtonLabel;
            // The link stays hidden until Continue counts MAX_FAILED_VERIFICATIONS failures.
            _logoutLinkControl.Visible = false;
            _logoutLinkControl.Command = new AsyncCommand(LogoutAsync);
            return _logoutLinkControl;
        }

        /// <summary>
        /// If the user declines the confirmation, the method returns without closing. The page
        /// stays open, and the failure count and logout visibility are unchanged.
        /// </summary>
        private async Task LogoutAsync()
        {
            if (!await AppSessionUtils.AskForLogoutConfirmationAsync(_dialogManager, _sessionOwner))
            {
                return;
            }

            RequestCloseWithResult(SessionSecurityVerificationResult.Logout);
        }

        /// <summary>
        /// Any edit to the password clears the error marker and message, but leaves the failure
        /// count and the logout link's visibility unchanged.
        /// </summary>
        private void OnPasswordChanged(object sender, EventArgs eventArgs)
        {
            _passwordInputControl.HasError = false;
            _errorLabelControl.Text = " ";
        }

        /// <summary>
        /// Finishing input in the password field runs the same path as pressing the continue
        /// button.
        /// </summary>
        private void OnPasswordFinished(object sender, EventArgs eventArgs)
        {
            Continue();
        }

        private void Continue()
        {
            // A null password is treated as an empty string, so the verifier always receives a
            // non-null value.
            var password = _passwordInputControl.Password ?? string.Empty;

            if (_serverPasswordVerifier.Verify(password))
            {
                RequestCloseWithResult(SessionSecurityVerificationResult.Success);
            }
            else
            {
                _passwordInputControl.HasError = true;
                _errorLabelControl.Text = Strings.SecurityVerificationServerPasswordWrongError;

                // Worked trace: after the first and second failures the count is 1 and then 2, so
                // showLogout is false. The third failure gives 3 >= 3, which is true. Because the
                // count only grows, the link stays visible on every later failure.
                _failedVerifications++;

                var showLogout = _failedVerifications >= MAX_FAILED_VERIFICATIONS;
                _logoutSpacerControl.Visible = showLogout;
                _logoutLinkControl.Visible = showLogout;
            }
        }

        /// <summary>
        /// The handlers are unsubscribed and the commands nulled so the controls stop calling into
        /// this page. The null checks cover an unload before CreateContent created the controls.
        /// base.OnUnload runs last, after this page's own cleanup.
        /// </summary>
        public override void OnUnload()
        {
            if (_passwordInputControl != null)
            {
                _passwordInputControl.PasswordChanged -= OnPasswordChanged;
                _passwordInputControl.Finished -= OnPasswordFinished;
            }

            _passwordInputControl = null;
            _errorLabelControl = null;
            _logoutSpacerControl = null;

            if (_continueButtonControl != null)
            {
                _continueButtonControl.Command = null;
            }
            _continueButtonControl = null;

            if (_logoutLinkControl != null)
            {
                _logoutLinkControl.Command = null;
            }
            _logoutLinkControl = null;

            base.OnUnload();
        }
    }
}
