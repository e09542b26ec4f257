/*
 * Shows a password prompt and closes with a tuple of the entered password and an outcome.
 * CreateContent builds the controls in a fixed top-to-bottom order, and the creation methods store
 * the input, error label, button and link in fields that the handlers later use. The Continue
 * button and the input's Finished event both go through FinishAsync, which checks the password
 * with the optional validator: success closes the page with that password, and failure marks the
 * input and shows an error until the next edit. The logout link closes with an empty password and
 * Logout. OnUnload detaches the handlers and commands.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.CrossApp.Core.Pages;
using DorvaLin.CrossApp.Core.Pages.Controls;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.Standard;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;

namespace DorvaLin.CrossApp.Core.Session.Authentication
{
    public class PasswordInputPage: CrossAppControlPage<(string password, PasswordInputPage.PasswordInputPageResult result)>
    {
        /// <summary>
        /// Second half of the page's result tuple; Success comes with the validated password and
        /// Logout with an empty string.
        /// </summary>
        public enum PasswordInputPageResult
        {
            Cancel,
            Success,
            Logout
        }
        
        /// <summary>
        /// Should resolve to true when the password is accepted; ValidateAsync counts a thrown
        /// exception as a rejection.
        /// </summary>
        public delegate Task<bool> Validator(string password);

        private readonly ICrossAppControlFactory                      _crossAppControlFactory;
        private readonly ICrossControlFactory                         _crossControlFactory;
        private readonly string                                       _title;
        private readonly string                                       _message;
        /// <summary>
        /// Stays null until WithValidation is called, and while it is null ValidateAsync accepts
        /// any password.
        /// </summary>
        private          Validator                                    _validator;
        /// <summary>
        /// These four control fields are filled while CreateContent is enumerated and are set back
        /// to null in OnUnload.
        /// </summary>
        private          ICrossAppPasswordInputControl                _passwordInputControl;
        private          ICrossAppLabelControl                        _errorLabelControl;
        private          ICrossAppButtonControl                       _continueButtonControl;
        private          ICrossAppLinkControl                         _logoutLinkControl;

        public PasswordInputPage(ICrossAppControlFactory crossAppControlFactory,
                                 ICrossControlFactory    crossControlFactory,
                                 string                  title,
                                 string                  message)
        {
            _crossAppControlFactory = crossAppControlFactory;
            _crossControlFactory    = crossControlFactory;
            _title                  = title;
            _message                = message;
        }

        /// <summary>
        /// Replaces any earlier validator and returns the same instance, so it can be chained onto
        /// the constructor; passing null turns validation off.
        /// </summary>
        public PasswordInputPage WithValidation(Validator validator)
        {
            _validator = validator;

            return this;
        }

        /// <summary>
        /// This is an iterator, so each control and its field exist only once enumeration reaches
        /// it, and enumerating again creates fresh controls, reassigns the fields and subscribes
        /// the handlers again.
        /// </summary>
        public override IEnumerable<ICrossControl> CreateContent()
        {
            yield return CreateLogo();
            yield return CreateSpacer(40);
            yield return CreateTitle();
            yield return CreateSpacer(24);
            yield return CreateMessage();
            yield return CreateSpacer(40);
            yield return CreatePasswordInput();
            yield return CreateSpacer(12);
            yield return CreateError();
            yield return CreateSpacer(40);
            yield return CreateContinueButton();
            yield return CreateSpacer(8);
            yield return CreateLogoutButton();
        }

        private ICrossControl CreateMessage()
        {
            var messageControl = _crossAppControlFactory.CreateLabel();

            messageControl.Text = _message;

            return messageControl;
        }

        private ICrossControl CreateLogo()
        {
            return _crossAppControlFactory.CreateLogo();
        }

        /// <summary>
        /// Every call here uses the default, so all spacers are visible.
        /// </summary>
        private ICrossSpacerControl CreateSpacer(int height, bool visible = true)
        {
            var spacerControl = _crossControlFactory.CreateSpacer();

            spacerControl.Height  = new CrossDimension(height);
            spacerControl.Visible = visible;

            return spacerControl;
        }

        private ICrossControl CreateTitle()
        {
            var titleControl = _crossAppControlFactory.CreateTitle();

            titleControl.Text = _title;

            return titleControl;
        }

        private ICrossControl CreatePasswordInput()
        {
            _passwordInputControl = _crossAppControlFactory.CreatePasswordInput();

            _passwordInputControl.TogglePasswordVisibilityLabel = Strings.PasswordToggleVisibilityCheckboxLabel;
            _passwordInputControl.PasswordChanged += OnPasswordChanged;
            _passwordInputControl.Finished        += OnPasswordFinished;

            return _passwordInputControl;
        }

        private ICrossControl CreateError()
        {
            _errorLabelControl = _crossAppControlFactory.CreateLabel();

            _errorLabelControl.Font      = CrossFont.Create(CrossFontSize.Small);
            _errorLabelControl.TextColor = Colors.AppControlInputErrorColor;
            // A single space is also what OnPasswordChanged writes back, so the "no error" text is
            // the same before and after a failed attempt.
            _errorLabelControl.Text      = " ";

            return _errorLabelControl;
        }

        private ICrossControl CreateContinueButton()
        {
            _continueButtonControl = _crossAppControlFactory.CreateButton();

            _continueButtonControl.Caption = "Continue";
            // Pressing Continue runs the same validation path as finishing the input.
            _continueButtonControl.Command = new AsyncCommand(FinishAsync);

            return _continueButtonControl;
        }

        private ICrossControl CreateLogoutButton()
        {
            _logoutLinkControl = _crossAppControlFactory.CreateLink();

            _logoutLinkControl.Caption = Strings.LogoutButtonLabel;
            _logoutLinkControl.Command = new SimpleCommand(Logout);

            return _logoutLinkControl;
        }

        /// <summary>
        /// Any edit clears the error state that a failed FinishAsync set.
        /// </summary>
        private void OnPasswordChanged(object sender, EventArgs e)
        {
            _passwordInputControl.HasError = false;
            _errorLabelControl.Text        = " ";
        }

        private void OnPasswordFinished(object sender, EventArgs e)
        {
            // The handler has to return void, so the validation task is started here and not
            // awaited.
            FinishAsync().Forget();
        }

        private async Task FinishAsync()
        {
            // The password is read before the await, so later edits cannot change which password
            // is validated.
            var password = _passwordInputControl.Password;

            if (await ValidateAsync(password))
            {
                // The password read before the await is returned, so the result is always the
                // password that was validated.
                RequestCloseWithResult((password, PasswordInputPageResult.Success));
            }
            else
            {
                // On rejection the page stays open and the user can try again.
                _passwordInputControl.HasError = true;
                _errorLabelControl.Text        = "The password is incorrect, please try again";
            }
        }

        private void Logout()
        {
            // No password was validated on this path, so the result carries string.Empty.
            RequestCloseWithResult((string.Empty, PasswordInputPageResult.Logout));
        }

        /// <summary>
        /// Example: with no validator every password is accepted, and a validator that throws gives
        /// false, so the user sees the incorrect-password message and the exception does not leave
        /// FinishAsync.
        /// </summary>
        private async Task<bool> ValidateAsync(string password)
        {
            if (_validator == null)
            {
                return true;
            }

            try
            {
                return await _validator(password);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The null checks allow this to run even if CreateContent was never enumerated. Removing
        /// the handlers and commands keeps the controls from holding delegates that point back to
        /// this page.
        /// </summary>
        public override void OnUnload()
        {
            if (_passwordInputControl != null)
            {
                _passwordInputControl.PasswordChanged -= OnPasswordChanged;
                _passwordInputControl.Finished        -= OnPasswordFinished;
            }
            
            _passwordInputControl  = null;
            _errorLabelControl     = null;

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
