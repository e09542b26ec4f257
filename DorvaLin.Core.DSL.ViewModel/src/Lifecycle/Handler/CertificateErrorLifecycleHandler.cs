/*
 * Reacts to certificate changes reported by the certificate manager while the main app is running.
 * It subscribes when the main app starts and unsubscribes on logout. On a change it shows a single
 * error dialog: a restart dialog when the manager says the app should restart after an SSL error,
 * otherwise a re-login dialog. A flag suppresses further dialogs until the user confirms the shown
 * one, and the dialog's OK command clears that flag.
 */
namespace DorvaLin.Core.DSL.ViewModel.Lifecycle.Handler
{
    using System;
    using System.Windows.Input;

    using Base.Resource.Strings;

    using Framework.Common.Executable;
    using Framework.Layout;
    using Framework.Layout.Dialog;

    using LorleRix.Backend.Interface.Http;

    public class CertificateErrorLifecycleHandler : LifecycleHandlerBase
    {
        private readonly IWindowManager _windowManager;
        private readonly ICertificateManager _certificateManager;
        private readonly IDialogManager _dialogManager;

        /// <summary>
        /// Set when a dialog is shown and cleared only by that dialog's OK command, so repeated
        /// CertificateChanged events cause at most one open dialog.
        /// </summary>
        private bool _doNotShowRestartAppMessage;

        public CertificateErrorLifecycleHandler(IWindowManager windowManager, ICertificateManager certificateManager, IDialogManager dialogManager)
        {
            _windowManager = windowManager;
            _certificateManager = certificateManager;
            _dialogManager = dialogManager;
        }

        public override void OnAppMainStarted()
        {
            // If OnAppMainStarted runs twice without a logout in between, the handler is attached
            // twice.
            _certificateManager.CertificateChanged += CertificateChanged;
        }

        public override void OnLogout()
        {
            _certificateManager.CertificateChanged -= CertificateChanged;
        }

        private void CertificateChanged(object sender, EventArgs args)
        {
            if (_doNotShowRestartAppMessage)
            {
                return;
            }

            // The flag is set before choosing the dialog, so both branches are covered by the
            // suppression.
            _doNotShowRestartAppMessage = true;
            if (_certificateManager.ShouldRestartAppOnSslErrorAfterLogin)
            {
                // If the event args are not CertificateChangedEventArgs, the action is null and OK
                // only clears the flag.
                var certificateChangedEventArgs = args as CertificateChangedEventArgs;
                var restartAppDialog = DialogBuilder.CreateDialog(Strings.ErrorTitle, Strings.SslErrorAfterLoginMessageRestart)
                                                    .WithPositiveAction(Strings.DialogOkButtonText, CreateCloseAppCommand(certificateChangedEventArgs?.Action))
                                                    .Build();
                _dialogManager.ShowDialog(restartAppDialog);
            }
            else
            {
                var logoutDialog = DialogBuilder.CreateDialog(Strings.ErrorTitle, Strings.SslErrorAfterLoginMessageReLogin)
                                                .WithPositiveAction(Strings.DialogOkButtonText, CreateLogoutAppCommand())
                                                .Build();
                _dialogManager.ShowDialog(logoutDialog);
            }
        }

        /// <summary>
        /// The command resets the suppression flag first, then runs the action supplied with the
        /// event, if any.
        /// </summary>
        private ICommand CreateCloseAppCommand(Action action)
        {
            return new SimpleCommand(() =>
                                     {
                                         _doNotShowRestartAppMessage = false;
                                         action?.Invoke();
                                     });
        }

        private ICommand CreateLogoutAppCommand()
        {
            return new SimpleCommand(() =>
                                     {
                                         _doNotShowRestartAppMessage = false;
                                         // Clears the static SSL self-signed invalid marker on the
                                         // HTTP executor before closing the window.
                                         ModernHttpExecutor.LastSslSelfSignedConnectionInvalid = false;
                                         _windowManager.Close();
                                     });
        }
    }
}
