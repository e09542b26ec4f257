/*
 * Shows the login options a user can pick from, built from the login presets the preset service
 * holds at the time. The constructor sets up the hint text, the product link and the demo button.
 * InitializeAsync then asks whether QR code scanning is available and builds LoginCommands on the
 * main thread. PresetsChanged rebuilds the affected button and the whole command list. Every
 * command runs through ExecuteExclusiveAsync and either logs in with a preset, sometimes merged
 * with the last login data, or navigates to the custom-server or QR code fragment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.CrossApp.Core.Login.Presets;
using DorvaLin.CrossApp.Core.Login.QrCode;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout.Dialog;

namespace DorvaLin.CrossApp.Core.Login.Fragments
{
    public class LoginTypeSelectionFragmentViewModel : LoginFragmentViewModel
    {
        private readonly ILoginPresetService _loginPresetService;
        private readonly ILoginQrCodeService _loginQrCodeService;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IAppSpecificStrings _appSpecificStrings;
        private readonly ISystemServices _systemServices;
        private readonly IDialogManager _dialogManager;
        /// <summary>
        /// Login data from the previous session, which may be null; it is checked for null before
        /// merging.
        /// </summary>
        private readonly LoginData _lastLoginData;

        /// <summary>
        /// Stays false until InitializeAsync has awaited the QR service, so any command list built
        /// earlier has no QR entry.
        /// </summary>
        private bool _qrCodeScanningAvailable;
        /// <summary>
        /// Null until the first list is built in InitializeAsync or PresetsChanged.
        /// </summary>
        private IReadOnlyList<LabeledCommand> _loginCommands;
        private bool _hintTextVisible;
        private bool _demoLoginVisible;

        public ICrossImage Logo => CrossImage.FromResource("ProductSpecific/login_product_text_logo");

        public IReadOnlyList<LabeledCommand> LoginCommands
        {
            get => _loginCommands;
            private set
            {
                _loginCommands = value;
                OnPropertyChanged(nameof(LoginCommands));
            }
        }

        public bool HintTextVisible
        {
            get => _hintTextVisible;
            private set
            {
                _hintTextVisible = value;
                OnPropertyChanged(nameof(HintTextVisible));
            }
        }

        public bool DemoLoginVisible
        {
            get => _demoLoginVisible;
            private set
            {
                _demoLoginVisible = value;
                OnPropertyChanged(nameof(DemoLoginVisible));
            }
        }

        public IAsyncCommand HintTextCommand { get; }
        public CrossStyledText HintText { get; private set; }

        public LabeledCommand ProductLinkCommand { get; }
        public bool ProductLinkVisible { get; private set; }

        public LabeledCommand DemoLoginCommand { get; private set; }

        public LoginTypeSelectionFragmentViewModel(
            ILoginFragmentController loginFragmentController,
            ILoginPresetService loginPresetService,
            ILoginQrCodeService loginQrCodeService, 
            IMainThreadDispatcher mainThreadDispatcher, 
            IAppSpecificStrings appSpecificStrings, 
            ISystemServices systemServices,
            IDialogManager dialogManager,
            LoginData lastLoginData)
            : base(loginFragmentController)
        {
            _loginPresetService = loginPresetService;
            _loginQrCodeService = loginQrCodeService;
            _mainThreadDispatcher = mainThreadDispatcher;
            _appSpecificStrings = appSpecificStrings;
            _systemServices = systemServices;
            _dialogManager = dialogManager;
            _lastLoginData = lastLoginData;

            // Always opens the custom-server fragment. It is only reachable while the hint is
            // visible, which is when a Default preset exists.
            HintTextCommand = new AsyncCommand(() => ExecuteExclusiveAsync(LoginToCustomServerAsync));

            ProductLinkCommand = new LabeledCommand(_appSpecificStrings.LoginFragmentTypeSelectionProductWebLink, new SimpleCommand(OpenProductLink));
            // Needs both the link label and the URL. It is set only here, so no change
            // notification is raised.
            ProductLinkVisible = !string.IsNullOrEmpty(_appSpecificStrings.LoginFragmentTypeSelectionProductWebLink) && !string.IsNullOrEmpty(_appSpecificStrings.LoginProductLinkUrl);

            // Runs before InitializeAsync, so the hint and demo state read the presets as they are
            // at construction time.
            SetupDefaultServerLoginButton();
            SetupDemoLoginButton();
        }

        public override async Task InitializeAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            await base.InitializeAsync(cancellationToken);

            // Awaited before dispatching, so the list below sees the final availability value.
            _qrCodeScanningAvailable = await _loginQrCodeService.IsAvailableAsync();

            // LoginCommands raises OnPropertyChanged, so every assignment to it goes through the
            // main thread dispatcher.
            _mainThreadDispatcher.Invoke(() =>
            {
                // ToArray runs the lazy iterator once, fixing the presets and command instances at
                // this moment. Without it, every enumeration by the view would re-read the presets
                // and create new commands.
                LoginCommands = CreateLoginCommands().ToArray();
            });
        }

        /// <summary>
        /// Yields entries in a fixed order: AppConfig, Activation, logon data, then QR code. The
        /// logon-data entry is always present. With a Default preset it logs in with that preset;
        /// without one it falls back to the custom-server fragment. For example, presets
        /// {Activation} with QR available give three entries: Activation, logon data (custom
        /// server) and QR code.
        /// </summary>
        private IEnumerable<LabeledCommand> CreateLoginCommands()
        {
            if (_loginPresetService.Presets.TryGetValue(LoginPresetSource.AppConfig, out var appConfigLoginPreset))
            {
                yield return new LabeledAsyncCommand(Strings.LoginFragmentTypeSelectionAppConfig, new AsyncCommand(() => ExecuteExclusiveAsync(() => LoginWithPresetAsync(appConfigLoginPreset))));
            }

            if (_loginPresetService.Presets.TryGetValue(LoginPresetSource.Activation, out var activationLoginPreset))
            {
                yield return new LabeledAsyncCommand(Strings.LoginFragmentTypeSelectionActivation, new AsyncCommand(() => ExecuteExclusiveAsync(() => LoginWithPresetAsync(activationLoginPreset))));
            }

            if (_loginPresetService.Presets.TryGetValue(LoginPresetSource.Default, out var defaultLoginPreset))
            {
                yield return new LabeledAsyncCommand(Strings.LoginFragmentTypeSelectionLogonData, new AsyncCommand(() => ExecuteExclusiveAsync(() => LoginWithPresetAndLastLoginData(defaultLoginPreset))));
            }
            else
            {
                yield return new LabeledAsyncCommand(Strings.LoginFragmentTypeSelectionLogonData, new AsyncCommand(() => ExecuteExclusiveAsync(LoginToCustomServerAsync)));
            }

            if (_qrCodeScanningAvailable)
            {
                yield return new LabeledAsyncCommand(Strings.LoginFragmentTypeSelectionQrCode, new AsyncCommand(() => ExecuteExclusiveAsync(LoginWithQrCodeAsync)));
            }
        }

        private async Task LoginWithQrCodeAsync()
        {
            await NavigateAsync(controller => new LoginQrCodeFragmentViewModel(controller, _loginQrCodeService, _appSpecificStrings, _dialogManager));
        }

        private async Task LoginWithPresetAsync(LoginPreset preset)
        {
            await ExecuteWithProgressAsync(async cancellationToken =>
            {
                await LoginAsync(preset, cancellationToken);
            }, LoginErrorResolution.NoAction);
        }


        /// <summary>
        /// The last login is only reused when its server address equals the preset's. For any other
        /// server, the preset is used unchanged, so data from another server is never mixed in.
        /// </summary>
        private async Task LoginWithPresetAndLastLoginData(LoginPreset preset)
        {
            if (_lastLoginData != null && _lastLoginData.ServerAddress.Equals(preset.LoginData.ServerAddress))
            {
                await ExecuteWithProgressAsync(async cancellationToken =>
                {
                    var mergedPreset = MergePresetWithLastLoginData(preset, _lastLoginData);
                    await LoginAsync(mergedPreset, cancellationToken);
                }, LoginErrorResolution.NoAction);
            }
            else
            {
                await ExecuteWithProgressAsync(async cancellationToken =>
                {
                    await LoginAsync(preset, cancellationToken);
                }, LoginErrorResolution.NoAction);
            }
        }

        /// <summary>
        /// Takes tenant, username and password from the preset, and fills a missing tenant or
        /// username from the last login. A filled-in value clears the preset's immutability, so the
        /// merged data is only immutable when the preset supplied both. For example, a preset with
        /// tenant "A" and no username, plus a last login with user "u", gives tenant "A", user "u"
        /// and a mutable result.
        /// </summary>
        private LoginPreset MergePresetWithLastLoginData(LoginPreset preset, LoginData lastLoginData)
        {
            // The server address comes from the last login; the caller has already checked that it
            // equals the preset's.
            var loginDataBuilder = new LoginData.Builder(lastLoginData.ServerAddress)
                .WithTenant(preset.LoginData.Tenant)
                .WithUsername(preset.LoginData.Username)
                .WithPassword(preset.LoginData.Password);

            // Starts from the preset's immutability; the checks below can only turn it off.
            var immutable = preset.LoginData.Immutable;

            if (preset.LoginData.SkipLoginSecurity)
            {
                loginDataBuilder.SkipLoginSecurity();
            }

            if (!preset.LoginData.ContainsTenant)
            {
                loginDataBuilder.WithTenant(_lastLoginData.Tenant);
                immutable = false;
            }

            if (!preset.LoginData.ContainsUsername)
            {
                loginDataBuilder.WithUsername(_lastLoginData.Username);
                immutable = false;
            }

            if (immutable)
            {
                loginDataBuilder.MakeImmutable();
            }

            // Keeps the preset's source, so the merged preset is still treated as coming from the
            // same source.
            return new LoginPreset(preset.Source, loginDataBuilder.Build());
        }

        private async Task LoginToCustomServerAsync()
        {
            await NavigateAsync(controller => new LoginCustomServerFragmentViewModel(controller, _lastLoginData));
        }

        /// <summary>
        /// When the Default preset is absent, HintText keeps its earlier value and is only hidden.
        /// </summary>
        private void SetupDefaultServerLoginButton()
        {
            if (_loginPresetService.Presets.ContainsKey(LoginPresetSource.Default))
            {
                HintTextVisible = true;
                HintText = CrossStyledTextParser.Parse(global::DorvaLin.Core.Base.Resource.Strings.Strings.LoginFragmentTypeSelectionCustomServer);
                // HintText has no notifying setter, so the change is announced here explicitly.
                OnPropertyChanged(nameof(HintText));
            }
            else
            {
                HintTextVisible = false;
            }
        }

        private void SetupDemoLoginButton()
        {
            // When no demo preset exists, DemoLoginCommand keeps any earlier instance and only its
            // visibility is turned off.
            if (_loginPresetService.Presets.TryGetValue(LoginPresetSource.Demo, out var demoLoginPreset))
            {
                DemoLoginCommand = new LabeledAsyncCommand(
                    string.Format(_appSpecificStrings.LoginFragmentTypeSelectionDemo, _appSpecificStrings.ProductName),
                    new AsyncCommand(() => ExecuteExclusiveAsync(() => LoginWithPresetAsync(demoLoginPreset))));
                // DemoLoginCommand's setter does not notify, so the notification is raised here.
                OnPropertyChanged(nameof(DemoLoginCommand));

                DemoLoginVisible = true;
            }
            else
            {
                DemoLoginVisible = false;
            }
        }

        private void OpenProductLink()
        {
            _systemServices.OpenUrl(_appSpecificStrings.LoginProductLinkUrl);
        }

        /// <summary>
        /// Only Default and Demo have their own button setup. Every source, including AppConfig and
        /// Activation, rebuilds the full list, because those sources only appear there. If this
        /// runs before InitializeAsync, the list is built with QR code scanning still unavailable.
        /// </summary>
        public void PresetsChanged(LoginPresetSource source)
        {
            // All updates run inside one dispatcher call, so the buttons and the list change
            // together on the main thread.
            _mainThreadDispatcher.Invoke(() =>
            {
                switch (source)
                {
                    case LoginPresetSource.Default:
                        SetupDefaultServerLoginButton();
                        break;

                    case LoginPresetSource.Demo:
                        SetupDemoLoginButton();
                        break;

                    default:
                        break;
                }

                LoginCommands = CreateLoginCommands().ToArray();
            });
        }
    }
}
