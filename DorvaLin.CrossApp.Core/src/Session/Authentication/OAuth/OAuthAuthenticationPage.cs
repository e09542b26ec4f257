/*
 * Builds a sign-in page that shows a logo, title, message, a continue button and a logout link,
 * and closes with a pair of an outcome and a session. The continue button runs AuthenticateAsync,
 * which calls the delegate supplied through WithAuthentication with a fresh cancellation token. On
 * success the page closes with Success and the returned session; on any exception the error is
 * logged and the page stays open for another try. Logout signals any running attempt to stop, then
 * closes with Logout and a null session. CancelAuthentication lets outside code stop an attempt,
 * and OnUnload detaches both commands.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.Standard;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.CrossApp.Core.Pages;
using DorvaLin.CrossApp.Core.Pages.Controls;

namespace DorvaLin.CrossApp.Core.Session.Authentication.OAuth
{
    public class OAuthAuthenticationPage : CrossAppControlPage<(OAuthAuthenticationPage.OAuthAuthenticationPageResult, ISessionAuthentication)>
    {
        private static readonly ILogger Logger = LogManager.Get<OAuthAuthenticationPage>();

        /// <summary>
        /// The token it receives is cancelled by CancelAuthentication, by Logout, or by a newer
        /// press of the continue button.
        /// </summary>
        public delegate Task<ISessionAuthentication> Authenticator(CancellationToken cancellationToken);

        public enum OAuthAuthenticationPageResult
        {
            Cancel,
            Success,
            Logout
        }

        private readonly ICrossAppControlFactory _crossAppControlFactory;
        private readonly ICrossControlFactory _crossControlFactory;
        private readonly string _title;
        private readonly string _message;
        private readonly string _authenticationActionCaption;

        private ICrossAppButtonControl _loginButtonControl;
        private ICrossAppLinkControl _logoutLinkControl;

        /// <summary>
        /// Null until WithAuthentication is called; while null, pressing the continue button does
        /// nothing.
        /// </summary>
        private Authenticator _authenticator;
        /// <summary>
        /// Source of the attempt in progress, or null when no attempt is running.
        /// </summary>
        private CancellationTokenSource _authenticationCancellationTokenSource;

        public OAuthAuthenticationPage(ICrossAppControlFactory crossAppControlFactory,
                                       ICrossControlFactory crossControlFactory,
                                       string title,
                                       string message,
                                       string authenticationActionCaption)
        {
            _crossAppControlFactory = crossAppControlFactory;
            _crossControlFactory = crossControlFactory;
            _title = title;
            _message = message;
            _authenticationActionCaption = authenticationActionCaption;
        }

        /// <summary>
        /// Returns the same instance so it can be chained after the constructor; a replacement
        /// takes effect on the next button press.
        /// </summary>
        public OAuthAuthenticationPage WithAuthentication(Authenticator authenticator)
        {
            _authenticator = authenticator;

            return this;
        }

        public void CancelAuthentication()
        {
            // Does nothing when no attempt is running, because the field is null then.
            _authenticationCancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Controls are yielded lazily in display order, with spacers of 24, 24, 40 and 12 between
        /// them. Enumerating this sequence also fills the button and link fields, which OnUnload
        /// later detaches.
        /// </summary>
        public override IEnumerable<ICrossControl> CreateContent()
        {
            yield return CreateLogo();
            yield return CreateSpacer(24);

            yield return CreateTitle();
            yield return CreateSpacer(24);

            yield return CreateMessage();
            yield return CreateSpacer(40);

            yield return CreateContinueButton();
            yield return CreateSpacer(12);

            yield return CreateLogoutButton();
        }

        private ICrossControl CreateLogo()
        {
            return _crossAppControlFactory.CreateLogo();
        }

        private ICrossControl CreateTitle()
        {
            var title = _crossAppControlFactory.CreateTitle();
            title.Text = _title;

            return title;
        }

        private ICrossControl CreateMessage()
        {
            var message = _crossAppControlFactory.CreateLabel();
            message.Text = _message;

            return message;
        }

        private ICrossControl CreateContinueButton()
        {
            _loginButtonControl = _crossAppControlFactory.CreateButton();
            _loginButtonControl.Caption = _authenticationActionCaption;
            // The button runs AuthenticateAsync through an async command, so the page keeps
            // handling input while the authenticator is awaited.
            _loginButtonControl.Command = new AsyncCommand(AuthenticateAsync);

            return _loginButtonControl;
        }

        private ICrossControl CreateLogoutButton()
        {
            _logoutLinkControl = _crossAppControlFactory.CreateLink();
            _logoutLinkControl.Caption = Strings.LogoutButtonLabel;
            _logoutLinkControl.Command = new SimpleCommand(Logout);

            return _logoutLinkControl;
        }

        private ICrossSpacerControl CreateSpacer(int height, bool visible = true)
        {
            var control = _crossControlFactory.CreateSpacer();
            control.Height = new CrossDimension(height);
            control.Visible = visible;

            return control;
        }

        private async Task AuthenticateAsync()
        {
            if (_authenticator == null)
                return;

            // Cancelling the previous source first means that on a second press the earlier
            // attempt's token is cancelled before the new one starts.
            _authenticationCancellationTokenSource?.Cancel();
            var cancellationTokenSource = new CancellationTokenSource();
            _authenticationCancellationTokenSource = cancellationTokenSource;

            try
            {
                var session = await _authenticator.Invoke(cancellationTokenSource.Token);
                // The page closes only here, after the authenticator returns a session.
                RequestCloseWithResult((OAuthAuthenticationPageResult.Success, session));
            }
            catch (Exception exception)
            {
                // Any exception is caught, so a failed attempt never closes the page and the user
                // can press the button again.
                Logger.Error("Reauthentication failed", exception);
            }
            finally
            {
                // Cleared even on failure, so a later Cancel call has no source to act on until
                // the next attempt; a newer attempt's source is left in place.
                if (_authenticationCancellationTokenSource == cancellationTokenSource)
                    _authenticationCancellationTokenSource = null;
            }
        }

        private void Logout()
        {
            // Signals a running attempt to stop before the page closes with the Logout outcome and
            // no session.
            _authenticationCancellationTokenSource?.Cancel();

            RequestCloseWithResult((OAuthAuthenticationPageResult.Logout, null));
        }

        public override void OnUnload()
        {
            // Clearing the commands stops the controls from calling back into this page after
            // unload. The null checks cover the case where the content was never enumerated.
            if (_loginButtonControl != null)
                _loginButtonControl.Command = null;

            _loginButtonControl = null;

            if (_logoutLinkControl != null)
                _logoutLinkControl.Command = null;

            _logoutLinkControl = null;

            base.OnUnload();
        }
    }
}
