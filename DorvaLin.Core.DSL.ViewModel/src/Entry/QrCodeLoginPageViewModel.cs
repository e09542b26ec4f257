/*
 * Backs the QR-code login page: its scan command asks the QR service to read login information and
 * hands each result to a login command supplied by Initialize. Initialize also provides the
 * back-to-introduction command, so both depend on the owner calling it before use.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Login;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.DSL.ViewModel.Entry
{
    public class QrCodeLoginPageViewModel : BaseViewModel
    {
        public string StepsCaption => Strings.QrCodeLoginPageStepsCaption;
        public string StepsDescription => Strings.QrCodeLoginPageStepsDescription;
        public string ScanQrCodeCaption => Strings.QrCodeLoginPageScanQrCodeButtonCaption;
        public ICommand ScanQrCodeOnClick { get; }
        public string CameraInfoText => _appSpecificStrings.QrCodeLoginPageCameraInfoText;

        public string BackToIntroductionPageCaption => Strings.LoginBackToIntrodoctionPageCaption;
        public ICommand BackToIntroductionPageOnClick { get; private set; }

        private ICommand _loginWithDataCommand;

        private readonly IQrCodeService _qrCodeService;
        private readonly IAppSpecificStrings _appSpecificStrings;

        public QrCodeLoginPageViewModel(IQrCodeService qrCodeService, IAppSpecificStrings appSpecificStrings)
        {
            _qrCodeService = qrCodeService;
            _appSpecificStrings = appSpecificStrings;

            // Built in the constructor, unlike the two commands that arrive through Initialize.
            ScanQrCodeOnClick = new AsyncCommand(ScanQrCode);
        }

        private async Task ScanQrCode()
        {
            // Initialize must have run before the service calls back, because the callback
            // executes _loginWithDataCommand with the scanned login information.
            await _qrCodeService.ReadLoginInformationFromQrCode(li => _loginWithDataCommand.Execute(li));
        }

        public virtual void Initialize(ICommand loginWithDataCommand, ICommand backToIntroductionPageCommand)
        {
            this._loginWithDataCommand = loginWithDataCommand;
            this.BackToIntroductionPageOnClick = backToIntroductionPageCommand;
        }
    }
}
