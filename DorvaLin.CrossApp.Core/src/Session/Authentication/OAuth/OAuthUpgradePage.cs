namespace DorvaLin.CrossApp.Core.Session.Authentication.OAuth
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using VelreRa.Logging;
    using Pages;
    using DorvaLin.Core.Base.Resource.Strings;
    using DorvaLin.Core.Base.Setting;
    using DorvaLin.Core.Framework.Common.Controls;
    using DorvaLin.Core.Framework.Common.Controls.Standard;
    using DorvaLin.Core.Framework.Common.Executable;
    using DorvaLin.Core.Framework.Common.Geometry;
    using DorvaLin.CrossApp.Core.Pages.Controls;

    /// <summary>
    /// OAuth upgrade page.
    /// </summary>
    public class OAuthUpgradePage : CrossAppControlPage<(OAuthUpgradePage.OAuthUpgradePageResult result, ISessionAuthentication authentication)>
    {
        /// <summary>
        /// Authenticator.
        /// </summary>
        /// <param name="cancellationToken"><see cref="CancellationToken"/>.</param>
        /// <returns>An awaitable <see cref="Task{T}"/> returning the <see cref="ISessionAuthentication"/>.</returns>
        public delegate Task<ISessionAuthentication> Authenticator(
            CancellationToken cancellationToken);

        /// <summary>
        /// OAuth upgrade page result.
        /// </summary>
        public enum OAuthUpgradePageResult
        {
            /// <summary>
            /// Skipped the upgrade.
            /// </summary>
            Skipped,

            /// <summary>
            /// Successfully upgraded to oAuth.
            /// </summary>
            Upgraded,

            /// <summary>
            /// User requested logout.
            /// </summary>
            Logout
        }

        /// <summary>
        /// The logger.
        /// </summary>
        private static readonly ILogger Logger = LogManager.Get<OAuthUpgradePage>();

        /// <summary>
        /// Allowed authentication skips.
        /// </summary>
        private const int ALLOWED_SKIPS = 2;

        /// <summary>
        /// The cross app control factory.
        /// </summary>
        private readonly ICrossAppControlFactory _crossAppControlFactory;

        /// <summary>
        /// The cross control factory.
        /// </summary>
        private readonly ICrossControlFactory _crossControlFactory;

        /// <summary>
        /// The application states.
        /// </summary>
        private readonly IApplicationStates _applicationStates;

        /// <summary>
        /// The oAuth authenticator.
        /// </summary>
        private readonly Authenticator _oAuthAuthenticator;

        /// <summary>
        /// The upgrade to OAuth button.
        /// </summary>
        private ICrossAppButtonControl _upgradeToOAuthButtonControl;

        /// <summary>
        /// The skip button.
        /// </summary>
        private ICrossAppLinkControl _skipButtonControl;

        /// <summary>
        /// The logout button.
        /// </summary>
        private ICrossAppLinkControl _logoutButtonControl;

        /// <summary>
        /// The authentication cancellation token source.
        /// </summary>
        private CancellationTokenSource _authenticationCancellationTokenSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="OAuthUpgradePage" /> class.
        /// </summary>
        /// <param name="crossAppControlFactory">The cross app control factory.</param>
        /// <param name="crossControlFactory">The cross control factory.</param>
        /// <param name="applicationStates">The application states.</param>
        /// <param name="oAuthAuthenticator">The oAuth authenticator.</param>
        public OAuthUpgradePage(
            ICrossAppControlFactory crossAppControlFactory,
            ICrossControlFactory crossControlFactory,
            IApplicationStates applicationStates,
            Authenticator oAuthAuthenticator)
        {
            _crossAppControlFactory = crossAppControlFactory;
            _crossControlFactory = crossControlFactory;
            _applicationStates = applicationStates;
            _oAuthAuthenticator = oAuthAuthenticator;
        }

        /// <summary>
        /// When implemented in a derived class, gets all the content controls.
        /// </summary>
        /// <returns>An <see cref="IEnumerable{T}" /> containing all the content controls.</returns>
        public override IEnumerable<ICrossControl> CreateContent()
        {
            // Controls are yielded in display order, so moving a yield moves the control on the
            // page; spacer heights of 24, 40 and 12 separate the sections.
            yield return CreateLogo();
            yield return CreateSpacer(24);
            yield return CreateTitle();
            yield return CreateSpacer(24);
            yield return CreateMessage();
            // The skip count is read again at each CanSkipUpgrade call, so both branches agree
            // only if the count does not change while the page is being built.
            if (CanSkipUpgrade())
            {
                yield return CreateSpacer(24);
                yield return CreateRemainingSkipsMessage();
            }
            yield return CreateSpacer(40);
            yield return CreateOAuthLoginButton();
            yield return CreateSpacer(12);
            // Exactly one of skip or logout is shown: once the allowed skips are used up the user
            // can only upgrade or log out.
            if (CanSkipUpgrade())
            {
                yield return CreateSkipButton();
            }
            else
            {
                yield return CreateLogoutButton();
            }
        }

        /// <summary>
        /// Creates the logo.
        /// </summary>
        /// <returns>The logo.</returns>
        private ICrossControl CreateLogo()
        {
            return _crossAppControlFactory.CreateLogo();
        }

        /// <summary>
        /// Creates the title.
        /// </summary>
        /// <returns>The title.</returns>
        private ICrossControl CreateTitle()
        {
            var titleCrossAppControl = _crossAppControlFactory.CreateTitle();
            // Title and message both switch to the enforced texts once no skips remain, matching
            // the logout link shown below them.
            titleCrossAppControl.Text = CanSkipUpgrade() ? Strings.UpgradeAuthenticationPageTitle : Strings.EnforcedUpgradeAuthenticationPageTitle;
            return titleCrossAppControl;
        }

        /// <summary>
        /// Creates the message.
        /// </summary>
        /// <returns>The message.</returns>
        private ICrossControl CreateMessage()
        {
            var messageCrossAppControl = _crossAppControlFactory.CreateLabel();
            messageCrossAppControl.Text = CanSkipUpgrade() ? Strings.UpgradeAuthenticationPageMessageText
                : Strings.EnforcedUpgradeAuthenticationPageMessageText;
            return messageCrossAppControl;
        }

        /// <summary>
        /// Creates the remaining skips message.
        /// </summary>
        /// <returns>The remaining skips message.</returns>
        private ICrossControl CreateRemainingSkipsMessage()
        {
            var remainingSkipsCrossAppControl = _crossAppControlFactory.CreateLabel();
            // With ALLOWED_SKIPS of 2 and a skip count of 1 the remainder is 1, so the singular
            // text is used; a count of 0 gives 2 and the formatted plural text. This label is
            // built only when at least one skip remains.
            remainingSkipsCrossAppControl.Text = ALLOWED_SKIPS - _applicationStates.OAuthUpgradeSkipCount.Value == 1
                ? Strings.UpgradeAuthenticationPageOneRemainingRetryText
                : string.Format(Strings.UpgradeAuthenticationPageMultipleRemainingRetriesText,
                    ALLOWED_SKIPS - _applicationStates.OAuthUpgradeSkipCount.Value);
            return remainingSkipsCrossAppControl;
        }

        /// <summary>
        /// Creates the upgrade to OAuth button.
        /// </summary>
        /// <returns>The upgrade to OAuth button.</returns>
        private ICrossControl CreateOAuthLoginButton()
        {
            _upgradeToOAuthButtonControl = _crossAppControlFactory.CreateButton();
            _upgradeToOAuthButtonControl.Caption = Strings.UpgradeAuthenticationPageLoginButtonLabel;
            // The button runs the asynchronous upgrade, so a second tap can start a new attempt
            // while an earlier one is still pending.
            _upgradeToOAuthButtonControl.Command = new AsyncCommand(UpgradeToOAuthAsync);
            return _upgradeToOAuthButtonControl;
        }

        /// <summary>
        /// Creates the skip button.
        /// </summary>
        /// <returns>The skip button.</returns>
        private ICrossControl CreateSkipButton()
        {
            _skipButtonControl = _crossAppControlFactory.CreateLink();
            _skipButtonControl.Caption = Strings.UpgradeAuthenticationPageSkipButtonLabel;
            _skipButtonControl.Command = new SimpleCommand(Skip);
            return _skipButtonControl;
        }

        /// <summary>
        /// Creates the logout button.
        /// </summary>
        /// <returns>The logout button.</returns>
        private ICrossControl CreateLogoutButton()
        {
            _logoutButtonControl = _crossAppControlFactory.CreateLink();
            _logoutButtonControl.Caption = Strings.LogoutButtonLabel;
            _logoutButtonControl.Command = new SimpleCommand(Logout);
            return _logoutButtonControl;
        }

        /// <summary>
        /// Creates the spacer.
        /// </summary>
        /// <param name="height">The height.</param>
        /// <param name="visible">Indicates whether the control is visible.</param>
        /// <returns>The spacer.</returns>
        private ICrossSpacerControl CreateSpacer(int height, bool visible = true)
        {
            ICrossSpacerControl spacer = _crossControlFactory.CreateSpacer();
            spacer.Height = new CrossDimension(height);
            spacer.Visible = visible;
            return spacer;
        }

        /// <summary>
        /// Skips this instance.
        /// </summary>
        private void Skip()
        {
            // The skip count is incremented before closing, so the next time the page is built it
            // shows one fewer skip, and after two skips the skip link is replaced by logout.
            _applicationStates.OAuthUpgradeSkipCount.Value++;
            // Skip and logout close with a null authentication; only Upgraded carries one.
            RequestCloseWithResult((OAuthUpgradePageResult.Skipped, null));
        }

        /// <summary>
        /// Logs out this instance.
        /// </summary>
        private void Logout()
        {
            RequestCloseWithResult((OAuthUpgradePageResult.Logout, null));
        }

        /// <summary>
        /// Tries basic to oAuth upgrade.
        /// </summary>
        private async Task UpgradeToOAuthAsync()
        {
            // Any earlier attempt still in flight is cancelled, so only the newest attempt keeps a
            // live token source.
            _authenticationCancellationTokenSource?.Cancel();
            _authenticationCancellationTokenSource = new CancellationTokenSource();
            try
            {
                var authentication = await _oAuthAuthenticator(_authenticationCancellationTokenSource.Token);
                // The page closes only when the authenticator returns; if it throws, the page
                // stays open so the user can retry, skip or log out.
                RequestCloseWithResult((OAuthUpgradePageResult.Upgraded, authentication));
            }
            catch (Exception exception)
            {
                // Failures, including cancellation, are logged and swallowed, so no exception
                // reaches the command.
                Logger.Error("Upgrade to oAuth failed", exception);
            }
            finally
            {
                // The source is cleared after every attempt, whether it succeeded or failed, so
                // the next tap does not cancel a finished source.
                _authenticationCancellationTokenSource = null;
            }
        }

        /// <summary>
        /// Determines whether this instance [can skip upgrade].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance [can skip upgrade]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanSkipUpgrade()
        {
            // Skipping is allowed while the skip count is below ALLOWED_SKIPS: counts 0 and 1
            // allow it, and 2 or more do not.
            return ALLOWED_SKIPS - _applicationStates.OAuthUpgradeSkipCount.Value > 0;
        }

        /// <summary>
        /// Handles the unload.
        /// </summary>
        public override void OnUnload()
        {
            // Commands are detached on unload so the controls hold no delegates into this page,
            // and the fields are cleared before the base unload runs.
            if (_upgradeToOAuthButtonControl != null)
            {
                _upgradeToOAuthButtonControl.Command = null;
            }
            _upgradeToOAuthButtonControl = null;
            if (_skipButtonControl != null)
            {
                _skipButtonControl.Command = null;
            }
            _skipButtonControl = null;
            if (_logoutButtonControl != null)
            {
                _logoutButtonControl.Command = null;
            }
            _logoutButtonControl = null;
            base.OnUnload();
        }
    }
}
