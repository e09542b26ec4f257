/*
 * Presents the QR code login step. A labeled command runs a scan through the base class's
 * exclusive execution, and login data from a successful scan is passed to the base class login
 * under progress. The explanation text is the instruction string formatted with the product name,
 * and both display texts are parsed into styled text.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.CrossApp.Core.Login.QrCode;

namespace DorvaLin.CrossApp.Core.Login.Fragments
{
    public class LoginQrCodeFragmentViewModel : LoginFragmentViewModel
    {
        private readonly ILoginQrCodeService _loginQrCodeService;
        private readonly IDialogManager _dialogManager;

        public override string Title => Strings.LoginFragmentQrCodeTitle;

        public LabeledAsyncCommand ScanQrCodeCommand { get; }
        public CrossStyledText ExplanationText { get; }
        public CrossStyledText CameraHintMessage { get; }

        public LoginQrCodeFragmentViewModel(ILoginFragmentController loginFragmentController,
            ILoginQrCodeService loginQrCodeService, IAppSpecificStrings appSpecificStrings,
            IDialogManager dialogManager) : base(loginFragmentController)
        {
            _loginQrCodeService = loginQrCodeService;
            _dialogManager = dialogManager;

            ScanQrCodeCommand = new LabeledAsyncCommand(Strings.LoginFragmentQrCodeContinueButton, new AsyncCommand(() => ExecuteExclusiveAsync(ScanQrCode)));
            ExplanationText = CrossStyledTextParser.Parse(string.Format(Strings.LoginFragmentQrCodeInstructions, appSpecificStrings.ProductName));
            CameraHintMessage = CrossStyledTextParser.Parse(appSpecificStrings.LoginFragmentQrCodeMessageText);
        }

        private async Task ScanQrCode()
        {
            try
            {
                // The scan is started with a default token, so it cannot be cancelled from here; a
                // null result ends the method with no login and no dialog.
                var loginData = await _loginQrCodeService.ScanAsync(default(CancellationToken));
                if (loginData != null)
                {
                    await ExecuteWithProgressAsync(async cancellationToken =>
                    {
                        // NoAction is passed as the error resolution, unlike the OAuth step, which
                        // passes NavigateBack.
                        await LoginAsync(loginData, cancellationToken);
                    }, LoginErrorResolution.NoAction);
                }
            }
            catch (UnauthorizedAccessException)
            {
                // A permission failure gets its own message, while an ArgumentException is shown
                // below as an unreadable code.
                await _dialogManager.ShowDialogAsync(Strings.ErrorTitle,
                    Strings.ErrorMessageQrCodeNoPermission);
            }
            catch (ArgumentException)
            {
                await _dialogManager.ShowDialogAsync(Strings.ErrorTitle,
                    Strings.ErrorMessageQrCodeUnreadable);
            }
        }
    }
}
