/*
 * Drives the entry journey before login by choosing which of three page view models is visible
 * through VisiblePage: introduction, login or QR-code login. The constructor gives each page the
 * navigation commands that call back into this class. It then picks the starting page from MDM app
 * config, the customer-journey feature flag and whether anyone has logged in before. Later page
 * changes come from those commands and from the MDM service's AppConfigChanged event, which is
 * followed until LoginCompleted fires. Navigation to the login pages also sets
 * LoginPage.PresetLoginInformation, and some paths set UseCompleteLoginForm.
 */
using System;
using System.Windows.Input;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.ViewModel.Login;
using DorvaLin.Core.DSL.ViewModel.Login.Information;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Service.MdmAppConfig;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.DSL.ViewModel.Entry
{
    public class EntryViewModel : BaseViewModel
    {
        public IntroductionPageViewModel IntroductionPage { get; private set; }
        public LoginViewModel LoginPage { get; private set; }
        public QrCodeLoginPageViewModel QrCodeLogin { get; private set; }

        private readonly ILastLoginInformation _lastLoginInformation;
        private readonly ILoginInformationRepository _loginInformationRepository;
        private readonly IFeatureSet _featureSet;
        private readonly IQrCodeService _qrCodeService;
        private readonly IMdmAppConfigService _mdmAppConfigService;

        /// <summary>
        /// Passes the command parameter to the QR service's CancelScanning as the warning text; a
        /// new command object is built on each read of this property.
        /// </summary>
        public ICommand CancelScanWithWarningMessage => new SimpleCommand<string>(this.CancelScan);

        private void CancelScan(string warningMessage)
        {
            _qrCodeService.CancelScanning(warningMessage);
        }

        private JourneyPage _visiblePage;

        public JourneyPage VisiblePage
        {
            get { return _visiblePage; }
            protected set
            {
                // Equal values return early, so PropertyChanged for VisiblePage is raised only
                // when the page actually changes.
                if (value == _visiblePage)
                {
                    return;
                }
                _visiblePage = value;
                OnPropertyChanged(nameof(VisiblePage));
            }
        }

        public EntryViewModel(LoginViewModel loginPage, IntroductionPageViewModel introductionPageViewModel,
                              QrCodeLoginPageViewModel codeLoginPageViewModel, ILastLoginInformation lastLoginInformation, ILoginInformationRepository loginInformationRepository,
                              IFeatureSet featureSet, IQrCodeService qrCodeService, IMdmAppConfigService mdmAppConfigService)
        {
            _lastLoginInformation = lastLoginInformation;
            _loginInformationRepository = loginInformationRepository;
            _featureSet = featureSet;
            _qrCodeService = qrCodeService;
            _mdmAppConfigService = mdmAppConfigService;

            // StoreLoginPage must run before SetDefaultVisiblePage, which writes
            // LoginPage.PresetLoginInformation; all three pages have their commands before the
            // first page is chosen.
            StoreAndInititilizeQrLoginPage(codeLoginPageViewModel);
            StoreLoginPage(loginPage);
            StoreAndInititilizeIntroductionPage(introductionPageViewModel);
            SetDefaultVisiblePage();
            _mdmAppConfigService.OnLoginPageShown(loginPage);
            // Both handlers stay attached until LoginCompleted, when OnLoginCompleted removes them
            // again.
            _mdmAppConfigService.AppConfigChanged += OnAppConfigChanged;
            _mdmAppConfigService.LoginCompleted += OnLoginCompleted;
        }

        private void OnLoginCompleted(object sender, EventArgs e)
        {
            // Once detached, app-config changes after a completed login no longer switch the
            // visible page or the preset.
            _mdmAppConfigService.AppConfigChanged -= OnAppConfigChanged;
            _mdmAppConfigService.LoginCompleted -= OnLoginCompleted;
        }

        private void OnAppConfigChanged(object sender, AppConfigChangedEventArgs eventArgs)
        {
            // A null eventArgs clears the preset, and the login page is still shown.
            LoginPage.PresetLoginInformation = eventArgs?.LoginInformation;
            VisiblePage = JourneyPage.Login;
        }

        private void StoreAndInititilizeQrLoginPage(QrCodeLoginPageViewModel codeLoginPageViewModel)
        {
            QrCodeLogin = codeLoginPageViewModel;
            QrCodeLogin.Initialize(new SimpleCommand<ILoginInformation>(NavigateToLoginPage), new SimpleCommand(NavigateToIntroductionPage));
        }

        private void StoreLoginPage(LoginViewModel loginPage)
        {
            LoginPage = loginPage;
            LoginPage.BackToIntroductionPageOnClick = new SimpleCommand(NavigateToIntroductionPage);
        }

        private void StoreAndInititilizeIntroductionPage(IntroductionPageViewModel introductionPageViewModel)
        {
            IntroductionPage = introductionPageViewModel;
            IntroductionPage.Initialize(new SimpleCommand(() => NavigateToLoginPage(null)),
                                        new SimpleCommand(LoginWithDemoData), new SimpleCommand(LoginWithQRCode));
        }

        private void SetDefaultVisiblePage()
        {
            // The cases are tried in order: MDM login data with HandleNewAppConfigOnLogin true
            // wins even when the customer journey is unavailable and nobody has logged in before.
            if (_mdmAppConfigService.LoginInformation != null && _mdmAppConfigService.HandleNewAppConfigOnLogin)
            {
                LoginPage.PresetLoginInformation = _mdmAppConfigService.LoginInformation;
                VisiblePage = JourneyPage.Login;
            }
            else if (_featureSet.CustomerJourney.IsAvailable == false)
            {
                // With the customer journey unavailable, a first start with no previous login
                // presets the demo data, while a returning user gets no preset.
                LoginPage.PresetLoginInformation = _lastLoginInformation.IsEmpty ? _loginInformationRepository.Demo : null;
                VisiblePage = JourneyPage.Login;
            }
            else if (_lastLoginInformation.IsEmpty)
            {
                // The introduction page is the start only when the customer journey is available
                // and there is no previous login.
                VisiblePage = JourneyPage.Introduction;
            }
            else
            {
                LoginPage.PresetLoginInformation = null;
                VisiblePage = JourneyPage.Login;
            }
        }

        private void NavigateToLoginPage(ILoginInformation loginData)
        {
            // The introduction's enter-login-data command passes null, so a user who has logged in
            // before lands on the plain Login page; a QR scan passes its data and lands on
            // FirstTimeLogin.
            if (_lastLoginInformation.IsEmpty || loginData != null)
            {
                // Force complete login form after no one has ever logged in or after scanning of QR code
                LoginPage.PresetLoginInformation = loginData ?? _loginInformationRepository.FirstTime;
                LoginPage.UseCompleteLoginForm = true;
                VisiblePage = JourneyPage.FirstTimeLogin;
                return;
            }

            LoginPage.PresetLoginInformation = null;
            LoginPage.UseCompleteLoginForm = false;
            VisiblePage = JourneyPage.Login;
        }

        private void NavigateToIntroductionPage()
        {
            VisiblePage = JourneyPage.Introduction;
        }

        private void LoginWithDemoData()
        {
            // Shows the login page with demo data preset and then runs LoginCommand directly, so
            // the login starts without user input; the command is executed only after the preset
            // has been assigned.
            LoginPage.UseCompleteLoginForm = false;
            VisiblePage = JourneyPage.Login;
            LoginPage.PresetLoginInformation = _loginInformationRepository.Demo;
            LoginPage.LoginCommand.Execute(null);
        }

        private void LoginWithQRCode()
        {
            VisiblePage = JourneyPage.QRPage;
        }
    }
}
