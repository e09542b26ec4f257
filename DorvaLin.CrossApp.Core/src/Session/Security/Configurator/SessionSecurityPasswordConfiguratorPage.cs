/*
 * Shows a page that asks for the server password, checks it with the injected verifier, and closes
 * with a new ServerPasswordSessionSecurity as its result when the check passes. CreateContent
 * builds the controls and stores the input, error label, button and link in fields that the
 * handlers and Continue use later. Editing the password clears the error state, and both the
 * continue button and the input's Finished event run the same Continue check. OnUnload detaches
 * the handlers and commands and drops the field references.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.CrossApp.Core.Pages;
using DorvaLin.CrossApp.Core.Pages.Controls;

namespace DorvaLin.CrossApp.Core.Session.Security.Configurator
{
    public class SessionSecurityPasswordConfiguratorPage : CrossAppControlPage<ISessionSecurity>
    {
        #region Fields

        private readonly ICrossAppControlFactory _crossAppControlFactory;
        private readonly ICrossControlFactory _crossControlFactory;
        private readonly ISessionServerPasswordVerifier _serverPasswordVerifier;

        private ICrossAppPasswordInputControl _passwordInput;
        private ICrossAppLabelControl _errorLabel;
        private ICrossAppButtonControl _continueButton;
        private ICrossAppLinkControl _backLink;

        #endregion

        #region Initialization

        public SessionSecurityPasswordConfiguratorPage(ICrossAppControlFactory crossAppControlFactory,
                                                       ICrossControlFactory crossControlFactory,
                                                       ISessionServerPasswordVerifier serverPasswordVerifier)
        {
            _crossAppControlFactory = crossAppControlFactory;
            _crossControlFactory = crossControlFactory;
            _serverPasswordVerifier = serverPasswordVerifier;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Stays null until enumeration of CreateContent has reached CreatePasswordInput, since
        /// that is where the field is assigned.
        /// </summary>
        public override ICrossControl DefaultFocusedControl => _passwordInput;

        /// <summary>
        /// The native back action is captured, and its command calls RequestClose, the same call
        /// the back link makes, not RequestCloseWithResult.
        /// </summary>
        public override bool CaptureNativeBackAction => true;

        public override ICommand NativeBackCommand => new SimpleCommand(RequestClose);

        /// <summary>
        /// As an iterator, each Create call runs only when the consumer advances to it, so the
        /// fields are set in this order and only as far as enumeration goes; enumerating again
        /// builds new controls and rebinds the fields.
        /// </summary>
        public override IEnumerable<ICrossControl> CreateContent()
        {
            yield return CreateIcon();
            yield return CreateSpacer(24);
            yield return CreateTitle();
            yield return CreateSpacer(24);
            yield return CreatePasswordInput();
            yield return CreateSpacer(12);
            yield return CreateErrorLabel();
            yield return CreateSpacer(20);
            yield return CreateContinueButton();
            yield return CreateSpacer(12);
            yield return CreateBackLink();
        }

        private ICrossControl CreateIcon()
        {
            var icon = _crossAppControlFactory.CreateImage();
            icon.Image = CrossImage.FromResource("security_lock_medium");
            return icon;
        }

        private ICrossControl CreateTitle()
        {
            var label = _crossAppControlFactory.CreateTitle();
            label.Text = Strings.SecurityConfigurationServerPasswordTitle;
            return label;
        }

        private ICrossControl CreatePasswordInput()
        {
            _passwordInput = _crossAppControlFactory.CreatePasswordInput();
            _passwordInput.PasswordChanged += OnPasswordChanged;
            _passwordInput.Finished += OnPasswordFinished;
            _passwordInput.TogglePasswordVisibilityLabel = Strings.PasswordToggleVisibilityCheckboxLabel;
            return _passwordInput;
        }

        private ICrossControl CreateErrorLabel()
        {
            _errorLabel = _crossAppControlFactory.CreateLabel();
            _errorLabel.Font = CrossFont.Create(CrossFontSize.Normal);
            _errorLabel.TextColor = DorvaLin.Core.Base.Resource.Colors.AppControlInputErrorColor;
            // A single space is the cleared state, and OnPasswordChanged resets to the same value,
            // so keep the two in step.
            _errorLabel.Text = " ";
            return _errorLabel;
        }

        private ICrossControl CreateContinueButton()
        {
            _continueButton = _crossAppControlFactory.CreateButton();
            _continueButton.Command = new SimpleCommand(Continue);
            _continueButton.Caption = Strings.SecurityConfigurationServerPasswordContinueButton;
            return _continueButton;
        }

        private ICrossControl CreateBackLink()
        {
            _backLink = _crossAppControlFactory.CreateLink();
            _backLink.Caption = Strings.SecurityConfigurationBackButton;
            _backLink.Command = new SimpleCommand(RequestClose);
            return _backLink;
        }

        /// <summary>
        /// Every call in this page passes only the height, so each spacer is visible.
        /// </summary>
        private ICrossControl CreateSpacer(int height, bool visible = true)
        {
            var spacer = _crossControlFactory.CreateSpacer();
            spacer.Height = new CrossDimension(height);
            spacer.Visible = visible;
            return spacer;
        }

        /// <summary>
        /// Any edit removes the wrong-password flag and message, so the error shows only until the
        /// user types again.
        /// </summary>
        private void OnPasswordChanged(object sender, EventArgs e)
        {
            _passwordInput.HasError = false;
            _errorLabel.Text = " ";
        }

        private void OnPasswordFinished(object sender, EventArgs e)
        {
            Continue();
        }

        /// <summary>
        /// A failed check marks the input as in error, shows the message and keeps the page open;
        /// only a passing check closes it with a result. The password is handed to the verifier as
        /// entered, empty included.
        /// </summary>
        private void Continue()
        {
            if (!_serverPasswordVerifier.Verify(_passwordInput.Password))
            {
                _passwordInput.HasError = true;
                _errorLabel.Text = Strings.SecurityConfigurationServerPasswordWrongError;
                return;
            }

            RequestCloseWithResult(new ServerPasswordSessionSecurity());
        }

        /// <summary>
        /// The null checks cover an unload that happens before enumeration of CreateContent created
        /// these controls.
        /// </summary>
        public override void OnUnload()
        {
            if (_passwordInput != null)
            {
                // Unsubscribing stops the input from invoking this page's handlers after unload.
                _passwordInput.PasswordChanged -= OnPasswordChanged;
                _passwordInput.Finished -= OnPasswordFinished;
            }

            _passwordInput = null;
            _errorLabel = null;
            if (_continueButton != null)
            {
                // Clearing the commands drops the SimpleCommand objects that call Continue and
                // RequestClose on this page.
                _continueButton.Command = null;
            }
            _continueButton = null;
            if (_backLink != null)
            {
                _backLink.Command = null;
            }
            _backLink = null;

            base.OnUnload();
        }

        #endregion
    }
}
