/*
 * Shows a biometric check and closes the page with a verification result. CreateContent builds a
 * logo, a title, a start button and a logout link with its spacer, both hidden at first. OnShown
 * starts verification at once, and the button starts it again. Success closes with Success, a
 * confirmed logout closes with Logout, and each failure raises a counter that shows the logout
 * link from the third failure on. CreateContent must be enumerated before a failure comes back,
 * since VerifyAsync sets the visibility of the spacer and link fields it assigns.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.Standard;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.CrossApp.Core.Pages;
using DorvaLin.CrossApp.Core.Pages.Controls;
using DorvaLin.CrossApp.Core.Services;

namespace DorvaLin.CrossApp.Core.Session.Security.Verifier
{
    public class SessionSecurityBiometricsVerifierPage : CrossAppControlPage<SessionSecurityVerificationResult>
    {
        /// <summary>
        /// Failure count at which the logout link appears: with 3, the first and second failures
        /// keep it hidden and the third shows it.
        /// </summary>
        private const int MAX_FAILED_VERIFICATIONS = 3;

        private readonly ICrossAppControlFactory              _crossAppControlFactory;
        private readonly ICrossControlFactory                 _crossControlFactory;
        private readonly IBiometricsService                   _biometricsService;
        private readonly IDialogManager                       _dialogManager;
        private readonly ISessionOwner                        _sessionOwner;

        private ICrossSpacerControl                           _logoutSpacerControl;
        private ICrossAppButtonControl                        _continueButtonControl;
        private ICrossAppLinkControl                          _logoutLinkControl;

        /// <summary>
        /// Counts failures for this page instance and is never reset here, because a success closes
        /// the page instead.
        /// </summary>
        private int _failedVerifications;
  
        internal SessionSecurityBiometricsVerifierPage(
            ICrossAppControlFactory crossAppControlFactory, ICrossControlFactory crossControlFactory,
            IBiometricsService biometricsService, IDialogManager dialogManager, ISessionOwner sessionOwner)
        {
            _crossAppControlFactory = crossAppControlFactory;
            _crossControlFactory    = crossControlFactory;
            _biometricsService      = biometricsService;
            _dialogManager          = dialogManager;
            _sessionOwner           = sessionOwner;

        }
        public override IEnumerable<ICrossControl> CreateContent()
        {
            yield return CreateLogo();

            yield return CreateSpacer(24);

            yield return CreateTitle();

            yield return CreateSpacer(24);

            yield return CreateStartButton();

            // Assigned inside the yield so VerifyAsync can show and hide this spacer together with
            // the logout link; it starts hidden.
            yield return _logoutSpacerControl = CreateSpacer(8, false);
            yield return CreateLogoutButton();
        }

        private ICrossControl CreateLogo()
        {
            return _crossAppControlFactory.CreateLogo();
        }

        /// <summary>
        /// visible defaults to true, so only the logout spacer is created hidden.
        /// </summary>
        private ICrossSpacerControl CreateSpacer(int height, bool visible = true)
        {
            var spacer = _crossControlFactory.CreateSpacer();
            spacer.Height = new CrossDimension(height);
            spacer.Visible = visible;

            return spacer;
        }

        private ICrossControl CreateTitle()
        {
            var title  = _crossAppControlFactory.CreateTitleWithIcon();
            title.Text = Strings.SecurityVerificationBiometricsTitle;
            title.Icon = CrossImage.FromResource("security_lock_small");

            return title;
        }

        private ICrossControl CreateStartButton()
        {
            _continueButtonControl         = _crossAppControlFactory.CreateButton();
            _continueButtonControl.Caption = Strings.SecurityVerificationBiometricsStartButton;
            // Runs the same path as OnShown, so each press starts another verification attempt.
            _continueButtonControl.Command = new SimpleCommand(StartBiometricsVerification);

            return _continueButtonControl;
        }

        private ICrossControl CreateLogoutButton()
        {
            _logoutLinkControl         = _crossAppControlFactory.CreateLink();
            _logoutLinkControl.Caption = Strings.LogoutButtonLabel;
            // Stays hidden until VerifyAsync reaches the failure threshold.
            _logoutLinkControl.Visible = false;
            _logoutLinkControl.Command = new AsyncCommand(LogoutAsync);
            return _logoutLinkControl;
        }

        private async Task LogoutAsync()
        {
            // The page closes with Logout only when the confirmation returns true; otherwise it
            // stays open and the user can retry.
            var doLogout = await AppSessionUtils.AskForLogoutConfirmationAsync(_dialogManager, _sessionOwner);
            if (doLogout)
            {
                RequestCloseWithResult(SessionSecurityVerificationResult.Logout);
            }
        }

        /// <summary>
        /// Verification begins as soon as the page appears, without a button press.
        /// </summary>
        public override void OnShown()
        {
            StartBiometricsVerification();
        }

        private void StartBiometricsVerification()
        {
            // The task is not awaited, so this returns at once while VerifyAsync runs and later
            // updates the page.
            VerifyAsync().Forget();
        }

        private async Task VerifyAsync()
        {
            var verificationSuccess = await _biometricsService.VerifyAsync(
                Strings.SecurityVerificationBiometricsTitle,
                Strings.SecurityVerificationBiometricsRequestText);
            
            if (verificationSuccess)
            {
                RequestCloseWithResult(SessionSecurityVerificationResult.Success);   
            }
            else
            {
                _failedVerifications++;
                // Uses >= so the link stays visible on every later failure, e.g. the fourth
                // failure gives 4 >= 3.
                var showLogoutButton = _failedVerifications >= MAX_FAILED_VERIFICATIONS;
                _logoutSpacerControl.Visible = showLogoutButton;
                _logoutLinkControl.Visible = showLogoutButton;
            }
        }

        public override void OnUnload()
        {
            // The spacer has no command, so only its reference is dropped.
            _logoutSpacerControl = null;
            
            if (null != _continueButtonControl)
            {
                // Clearing the commands first leaves the button and link with no handler that
                // points back into this page.
                _continueButtonControl.Command = null;
            }

            _continueButtonControl = null;

            if (null != _logoutLinkControl)
            {
                _logoutLinkControl.Command = null;
            }

            _logoutLinkControl = null;

            // Runs after this page's own references are cleared.
            base.OnUnload();
        }


    }
}
