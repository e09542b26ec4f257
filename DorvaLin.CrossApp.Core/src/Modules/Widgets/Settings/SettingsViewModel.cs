/*
 * Backs the settings screen as a container view model whose children are the settings definition's
 * own widgets. The constructor stores its services, builds a selector row for each list choice
 * (start app, map app, image quality, language, session security) and the commands, and subscribes
 * to sync state, address import and push notification events. OnUnload removes those three
 * subscriptions. Most properties read settings or services on every access and are refreshed by
 * explicit change notifications after a switch, a selection or an event. The event handlers post
 * their updates through the main thread dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Storage;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Embedded;
using DorvaLin.Core.DSL.Model.Widget.Definition.Settings;
using DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport;
using DorvaLin.Core.DSL.ViewModel.InApp;
using DorvaLin.Core.DSL.ViewModel.Layout.Popup.Selectors;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Service.PhoneCall;
using DorvaLin.Core.DSL.ViewModel.Widget.Cockpit;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.ImageQuality;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Layout.Popup.Custom;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Storage.Common.Sync;
using DorvaLin.Core.Storage.OpenSync;
using DorvaLin.CrossApp.Core.Modules.Widgets.Settings.Offline;
using DorvaLin.CrossApp.Core.Modules.Widgets.Settings.SessionList;
using DorvaLin.CrossApp.Core.Modules.Widgets.Settings.SessionSecurity;
using DorvaLin.CrossApp.Core.Services;
using DorvaLin.CrossApp.Core.Services.PushNotifications;
using DorvaLin.CrossApp.Core.Session;
using DorvaLin.CrossApp.Core.Session.Security;
using DorvaLin.CrossApp.Core.Session.Security.Configurator;
using LorleRix.Backend.Session;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;
using Color = DorvaLin.Core.Base.Resource.Color;

namespace DorvaLin.CrossApp.Core.Modules.Widgets.Settings
{
    /// <summary>
    /// The app's settings screen: app and server information, the user's settings (start app,
    /// default apps, image quality, language, session security, notifications, crash reports,
    /// automatic phone call records, cockpit sections), offline data and its synchronization,
    /// the address book import, and the session's actions (session list, logout, logs, help,
    /// privacy policy, licences). The settings' own widgets follow as children.
    /// </summary>
    public class SettingsViewModel : ContainerViewModel<SettingsDefinition>
    {
        private static readonly ILogger Logger = LogManager.Get<SettingsViewModel>();

        private readonly ISettings _settings;
        private readonly IApplicationStates _applicationStates;
        private readonly IFeatureSet _featureSet;
        private readonly ISession _session;
        private readonly IAppSessionConfigurator _appSessionConfigurator;
        private readonly ISessionSecurityConfigurator _sessionSecurityConfigurator;
        private readonly IInternalAppViewModel _appViewModel;
        private readonly IBackendSession _backendSession;
        private readonly IOfflineManager _offlineManager;
        private readonly ISynchronizationManager _synchronizationManager;
        private readonly IPushNotificationService _pushNotificationService;
        private readonly Services.ILanguageService _languageService;
        private readonly IAddressBookImportService _addressBookImportService;
        private readonly IPhoneCallService _phoneCallService;
        private readonly IAppNetworkItemRepository _appNetworkItemRepository;
        private readonly ISelectorPopupBuilderFactory _selectorPopupBuilderFactory;
        private readonly ICustomPopupFactory _customPopupFactory;
        private readonly IDialogManager _dialogManager;
        private readonly IWindowManager _windowManager;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IDateFormatter _dateFormatter;
        private readonly ISystemServices _systemServices;
        private readonly IStorageProvider _storageProvider;
        private readonly IAppSpecificStrings _appSpecificStrings;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IImageProviders _imageProviders;
        private readonly IOpenSyncConfiguration _openSyncConfiguration;

        /// <summary>
        /// The notification state is cached here, filled by LoadInitialAsync and refreshed after
        /// each switch or service event. The offline switch, by contrast, always reads the manager.
        /// </summary>
        private bool _notificationSettingsVisible;
        private bool _notificationsEnabled;
        /// <summary>
        /// Starts true so the switch is usable until a first switch begins.
        /// </summary>
        private bool _notificationSettingsEnabled = true;
        /// <summary>
        /// Seeded from the manager in the constructor, then changed only by sync state events.
        /// </summary>
        private bool _syncIsRunning;

        public SettingsViewModel(ISettings settings, IApplicationStates applicationStates, IFeatureSet featureSet, ISession session,
            IAppSessionConfigurator appSessionConfigurator, ISessionSecurityConfigurator sessionSecurityConfigurator, IAppViewModel appViewModel,
            IBackendSession backendSession, IOfflineManager offlineManager, ISynchronizationManager synchronizationManager,
            IPushNotificationService pushNotificationService, Services.ILanguageService languageService, IAddressBookImportService addressBookImportService,
            IPhoneCallService phoneCallService, IMapService mapService, ICockpitSectionProvider cockpitSectionProvider,
            IAppNetworkItemRepository appNetworkItemRepository, ISelectorPopupBuilderFactory selectorPopupBuilderFactory,
            ICustomPopupFactory customPopupFactory, IDialogManager dialogManager, IWindowManager windowManager,
            IMainThreadDispatcher mainThreadDispatcher, IDateFormatter dateFormatter, ISystemServices systemServices,
            IStorageProvider storageProvider, IAppInfoProvider appInfoProvider, IAppSpecificStrings appSpecificStrings,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IImageProviders imageProviders, IOpenSyncConfiguration openSyncConfiguration)
        {
            _settings = settings;
            _applicationStates = applicationStates;
            _featureSet = featureSet;
            _session = session;
            _appSessionConfigurator = appSessionConfigurator;
            _sessionSecurityConfigurator = sessionSecurityConfigurator;
            // The shell's one app view model: logging out ends the session it shows.
            _appViewModel = (IInternalAppViewModel)appViewModel;
            _backendSession = backendSession;
            _offlineManager = offlineManager;
            _synchronizationManager = synchronizationManager;
            _pushNotificationService = pushNotificationService;
            _languageService = languageService;
            _addressBookImportService = addressBookImportService;
            _phoneCallService = phoneCallService;
            _appNetworkItemRepository = appNetworkItemRepository;
            _selectorPopupBuilderFactory = selectorPopupBuilderFactory;
            _customPopupFactory = customPopupFactory;
            _dialogManager = dialogManager;
            _windowManager = windowManager;
            _mainThreadDispatcher = mainThreadDispatcher;
            _dateFormatter = dateFormatter;
            _systemServices = systemServices;
            _storageProvider = storageProvider;
            _appSpecificStrings = appSpecificStrings;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _imageProviders = imageProviders;
            _openSyncConfiguration = openSyncConfiguration;

            AppVersionText = appInfoProvider.Version;

            // Only the sections the user may switch; a section without the right for its main
            // type is left out.
            CockpitSections = cockpitSectionProvider.Sections.Where(section => section.IsAvailable).ToList();

            // Each row takes a getter for its shown value and a selection task. The row rereads
            // the getter after the selection ends, so a setting written by the selection shows up
            // without extra notifications here.
            StartingAppSetting = new SelectorSettingViewModel(Strings.StartAppCaption, GetStartingAppDisplayValue, SelectStartingAppAsync);
            DefaultMapAppSettingViewModel = new SelectorSettingViewModel(Strings.SettingsDefaultMapAppSelectionCaption,
                () => mapService.MapApp.ConfiguredAppDisplayName, () => mapService.MapApp.ConfigureAsync());
            // Computed once, so a map app that becomes configurable later isn't shown until a new
            // view model is built.
            DefaultMapAppSettingVisible = _featureSet.Maps.IsAvailable && mapService.MapApp.Configurable;
            // The stored image quality type is mapped through ImageQualityValue.Get to its display
            // name each time the row refreshes.
            DefaultImageQualitySettingViewModel = new SelectorSettingViewModel(Strings.DefaultImageQualitySettingCaption,
                () => ImageQualityValue.Get(_settings.UserSetDefaultImageQuality.Value).Name, SelectDefaultImageQualityAsync);
            LanguageSettingsViewModel = new SelectorSettingViewModel(Strings.SettingsLanguageSectionCaption, GetLanguageDisplayValue, SelectLanguageAsync);
            // Shows the configurator's current type, which a completed SelectSessionSecurityAsync
            // replaces.
            SessionSecuritySettingsViewModel = new SelectorSettingViewModel(Strings.SettingsSecurityVerificationTitle,
                () => GetSessionSecurityCaption(_appSessionConfigurator.CurrentSecurityType), SelectSessionSecurityAsync);

            DossierOfflineSelectTypesButtonCommand = new AsyncCommand(SelectDossierOfflineSyncTypesAsync);
            SyncDataCommand = new AsyncCommand(SyncDataAsync);
            SyncDetailsButtonCommand = new AsyncCommand(ShowSyncDetailsAsync);
            AddressBookImportButtonCommand = new AsyncCommand(() => _addressBookImportService.OpenAddressImportFormAsync());
            AddressBookImportDismissInfoMessageButtonCommand = new SimpleCommand(DismissAddressImportInfoMessage);
            SendAppProtocolCommand = new AsyncCommand(SendAppProtocolAsync);
            OnlineHelpButtonCommand = new SimpleCommand(() => _systemServices.OpenUrl(_appSpecificStrings.OnlineHelpUrl));
            // The privacy policy is loaded from an app resource by name, while the licences use
            // their own definition. Both open in the same dialog.
            ShowPrivacyPolicyHtmlViewCommand = new AsyncCommand(() => ShowHtmlViewAsync(new ResourceHtmlViewerDefinition { ResourceName = "PrivacyPolicy.html" }, Strings.PrivacyPolicyButtonCaption));
            ShowThirdPartyLibraryHtmlViewCommand = new AsyncCommand(() => ShowHtmlViewAsync(new LicencesHtmlFrameDefinition(), Strings.ShowLicensesButton));
            // A new session list page is constructed from the IoC container on each tap.
            ShowSessionListCommand = new SimpleCommand(() => _windowManager.ShowPage(DorvaLin.Core.Base.IOC.Construct<SessionListPage>()));
            LogoutCommand = new AsyncCommand(LogoutAsync);

            // The state is read before subscribing, so the flag is right even if no event arrives.
            _syncIsRunning = _synchronizationManager.IsRunning;
            // These three subscriptions are the ones OnUnload removes, so any handler added here
            // needs a matching removal there.
            _synchronizationManager.SyncStateChanged += OnSyncStateChanged;
            _addressBookImportService.ImportStatusChanged += OnImportStatusChanged;
            _pushNotificationService.EnabledStateChanged += OnPushNotificationsEnabledStateChanged;
        }

        /// <summary>
        /// Reevaluated only when the view is notified, which OnAfterSetChildren does after each
        /// change of children.
        /// </summary>
        public bool HasChildren => Children.Any();

        protected override void OnAfterSetChildren()
        {
            base.OnAfterSetChildren();
            OnPropertyChanged(nameof(HasChildren));
        }

        #region App and server information
        public string AppInfoCaption => Strings.SettingsAppInfoCaption;

        public string AppVersionLabel => Strings.SettingsAppVersionLabel;

        public string AppVersionText { get; }

        public string ServerInfoCaption => Strings.SettingsServerInfoCaption;

        public string ServerNameLabel => Strings.ServerLabel;

        /// <summary>
        /// Null when there is no HTTP session. The port text below is null in the same case.
        /// </summary>
        public string ServerNameText => _backendSession.HttpSession?.ServerHost;

        public string ServerTenantLabel => _appSpecificStrings.DatabaseTenantLabel;

        public string ServerTenantText => _session.Owner?.DatabaseName;

        public string ServerPortLabel => Strings.SettingsServerPortLabel;

        /// <summary>
        /// Invariant culture keeps the port free of group separators, so it shows 8443 and not
        /// 8,443.
        /// </summary>
        public string ServerPortText => _backendSession.HttpSession?.ServerPort.ToString(CultureInfo.InvariantCulture);

        public string ServerVersionLabel => Strings.SettingsServerVersionLabel;

        public string ServerVersionText => _backendSession.Metadata.ServerVersion?.ToString();
        #endregion

        #region User settings
        public string StartingAppSettingCaption => Strings.StartAppCaption;

        public ISelectorSettingViewModel StartingAppSetting { get; }

        /// <summary>
        /// The group holds only the map app row, so its visibility follows that row.
        /// </summary>
        public bool DefaultAppsGroupVisible => DefaultMapAppSettingVisible;

        public string DefaultAppsGroupCaption => Strings.SettingsDefaultAppsSectionCaption;

        public bool DefaultMapAppSettingVisible { get; }

        public ISelectorSettingViewModel DefaultMapAppSettingViewModel { get; }

        public string DefaultImageQualityCaption => Strings.SettingsImageSettingsSectionCaption;

        public ISelectorSettingViewModel DefaultImageQualitySettingViewModel { get; }

        public string LanguageCaption => Strings.SettingsLanguageSectionCaption;

        public bool LanguageSelectionVisible => _featureSet.LanguageSelection.IsAvailable;

        public ISelectorSettingViewModel LanguageSettingsViewModel { get; }

        public string SessionSecurityCaption => Strings.SettingsSecurityVerificationTitle;

        /// <summary>
        /// Temporary sessions hide session security, as they hide the session list.
        /// </summary>
        public bool SessionSecurityVisible => !_session.Temporary;

        public ISelectorSettingViewModel SessionSecuritySettingsViewModel { get; }

        public bool AutoCreatePhoneCallAvailable => _phoneCallService.CanCreatePhoneCallRecords;

        public string AutoCreatePhoneCallSettingCaption => Strings.AutoCreatePhoneCallSettingCaption;

        public string AutoCreatePhoneCallSettingSwitchText => Strings.AutoCreatePhoneCallSettingSwitchText;

        public bool AutoCreatePhoneCallEnabled
        {
            // Reads from and writes to the settings store directly on each access.
            get => _settings.AutoCreatePhoneCallEnabled.Value;
            set
            {
                _settings.AutoCreatePhoneCallEnabled.Value = value;
                OnPropertyChanged(nameof(AutoCreatePhoneCallEnabled));
            }
        }

        public string SendCrashReportLabel => Strings.SettingsAlwaysSendCrashSwitchLabel;

        public bool AutoSendCrashReportVisible => _featureSet.CrashReporting.IsAvailable;

        public bool AutoSendCrashReportEnabled
        {
            get => _settings.AutoSendCrashReports.Value;
            set
            {
                _settings.AutoSendCrashReports.Value = value;
                OnPropertyChanged(nameof(AutoSendCrashReportEnabled));
            }
        }

        public string CockpitSectionsAvailabilityCaption => Strings.SettingsCockpitAvailabilitySectionCaption;

        /// <summary>
        /// The cockpit's sections are switched here, also where the server holds the cockpit app (the client's
        /// cockpit form with these sections extends it).
        /// </summary>
        public bool CockpitSectionsVisible => CockpitSections.Count > 0;

        public IReadOnlyList<CockpitSectionViewModel> CockpitSections { get; }
        #endregion

        #region Notifications
        public string NotificationSettingsCaption => Strings.PushNotificationSettingsTitle;

        public string NotificationsEnabledCaption => Strings.PushNotificationSettingsEnableCaption;

        public bool NotificationSettingsVisible
        {
            get => _notificationSettingsVisible;
            private set
            {
                _notificationSettingsVisible = value;
                OnPropertyChanged(nameof(NotificationSettingsVisible));
            }
        }

        /// <summary>
        /// False while a switch is being carried out, so the switch can't be toggled again
        /// meanwhile.
        /// </summary>
        public bool NotificationSettingsEnabled
        {
            get => _notificationSettingsEnabled;
            private set
            {
                _notificationSettingsEnabled = value;
                OnPropertyChanged(nameof(NotificationSettingsEnabled));
            }
        }

        public bool NotificationsEnabled
        {
            get => _notificationsEnabled;
            set
            {
                // The equality check keeps a repeated binding of the same value from starting
                // another switch.
                if (_notificationsEnabled == value)
                    return;

                // The switch shows the new state at once. SwitchNotificationsAsync later replaces
                // it with the service's actual state, so the switch flips back if enabling didn't
                // take effect.
                _notificationsEnabled = value;
                OnPropertyChanged(nameof(NotificationsEnabled));
                // Not awaited, since a setter can't await. SwitchNotificationsAsync catches and
                // logs failures of enabling and disabling.
                SwitchNotificationsAsync(value).Forget();
            }
        }
        #endregion

        #region Offline and synchronization
        public bool CurrentUserHasRightToEnableOffline => _featureSet.OfflineFeature.IsAvailable;

        public string OfflineFormLabel => Strings.SettingsOfflineFormLabel;

        public string OfflineSwitchCaption => Strings.SettingsOfflineSyncCaption;

        public bool OfflineEnabled
        {
            // Read from the offline manager on each access, so it reflects the real state even
            // while a switch is pending or after one was declined.
            get => _offlineManager.Enabled;
            set
            {
                if (_offlineManager.Enabled == value)
                    return;

                // There is no change notification here. The view is refreshed only when
                // SwitchOfflineAsync ends, and then it shows whatever the manager reports.
                SwitchOfflineAsync(value).Forget();
            }
        }

        public string DossierOfflineSyncSwitchCaption => Strings.SettingsDossierOfflineSyncSwitchCaption;

        /// <summary>
        /// A change of OfflineEnabled reaches this property through OnOfflineStateChanged.
        /// </summary>
        public bool DossierOfflineSyncSwitchVisible => _featureSet.DossierOfflineSync.IsAvailable && OfflineEnabled;

        public bool DossierOfflineSyncEnabled
        {
            get => _settings.DossierOfflineSyncEnabled.Value;
            set
            {
                if (_settings.DossierOfflineSyncEnabled.Value == value)
                    return;

                _settings.DossierOfflineSyncEnabled.Value = value;
                OnPropertyChanged(nameof(DossierOfflineSyncEnabled));
                // QueueSyncAsync returns without queueing while offline is off, so in that case
                // the setting is only stored.
                QueueSyncAsync(SyncTrigger.ConfigurationChanged).Forget();
            }
        }

        public string DossierOfflineSelectTypesButtonLabel => Strings.SettingsDossierRecordTypesButton;

        public IAsyncCommand DossierOfflineSelectTypesButtonCommand { get; }

        public bool MobileSyncCapable => OfflineEnabled;

        public string MobileSyncCaption => Strings.SettingsOfflineMobileSyncCaption;

        public bool MobileSyncEnabled
        {
            get => _settings.MobileSyncEnabled.Value;
            set
            {
                // Unlike the dossier switch, this one queues no synchronization.
                _settings.MobileSyncEnabled.Value = value;
                OnPropertyChanged(nameof(MobileSyncEnabled));
            }
        }

        public string SyncSectionCaption => Strings.SettingsSyncSectionCaption;

        public bool SyncIsRunning
        {
            get => _syncIsRunning;
            private set
            {
                _syncIsRunning = value;
                OnPropertyChanged(nameof(SyncIsRunning));
                // The sync now button and the last synced label depend on the running flag, so
                // they are refreshed with it.
                OnPropertyChanged(nameof(SyncNowButtonVisible));
                OnPropertyChanged(nameof(LastSyncedLabel));
            }
        }

        public string SyncIsRunningLabel => Strings.SettingsSyncRunningText;

        /// <summary>
        /// Hidden while a sync runs, so the sync now button can't queue another sync during one.
        /// </summary>
        public bool SyncNowButtonVisible => OfflineEnabled && !SyncIsRunning;

        public string SyncButtonLabel => Strings.SettingsSyncNowText;

        public IAsyncCommand SyncDataCommand { get; }

        public bool LastSyncedLabelVisible => OfflineEnabled;

        public string LastSyncedLabel
        {
            get
            {
                // The timestamp is stored as DateTime ticks; a value of 0 or less shows the never
                // text instead of a date.
                var lastSyncedTicks = _applicationStates.LastSyncedTimestamp.Value;
                var lastSynced = lastSyncedTicks > 0
                    ? _dateFormatter.FormatDateTime(new DateTime(lastSyncedTicks), DateTimeFormatOption.Complete, DateTimeFormatLength.Short)
                    : Strings.SettingsLastSyncNeverText;
                return $"{Strings.SettingsLastSyncText}: {lastSynced}";
            }
        }

        public bool SyncDetailsButtonVisible => OfflineEnabled && _featureSet.OfflineSyncDetails.IsAvailable;

        public string SyncDetailsButtonLabel => Strings.SettingsSyncShowDetailsButton;

        public IAsyncCommand SyncDetailsButtonCommand { get; }
        #endregion

        #region Address book import
        public bool AddressBookImportIsVisible => _featureSet.AddressBookImport.IsAvailable;

        public string AddressBookImportSectionCaption => Strings.SettingsAddressBookImportSectionCaption;

        public string AddressBookImportSectionExplanation => Strings.SettingsAddressBookImportSectionExplanation;

        public string AddressBookImportButtonText => Strings.SettingsAddressBookImportButtonText;

        public IAsyncCommand AddressBookImportButtonCommand { get; }

        public bool ImportIsRunning => _addressBookImportService.ImportIsRunning;

        public string AddressBookImportUploadInProgressText => Strings.SettingsAddressBookImportUploadInProgressText;

        /// <summary>
        /// Each of these asks the service again. At most two lines are shown, and
        /// ElementAtOrDefault gives null for a missing line.
        /// </summary>
        public bool AddressBookImportInfoMessageVisible => GetLastAddressImportInfo().Count > 0;

        public string LastAddressImportInfoFirstLine => GetLastAddressImportInfo().ElementAtOrDefault(0);

        public string LastAddressImportInfoSecondLine => GetLastAddressImportInfo().ElementAtOrDefault(1);

        public string AddressBookImportInfoMessageDismissLabel => Strings.DialogClose;

        public ICommand AddressBookImportDismissInfoMessageButtonCommand { get; }
        #endregion

        #region Session actions
        public string SendAppProtocolButtonText => Strings.LogsSendButton;

        public IAsyncCommand SendAppProtocolCommand { get; }

        public string OnlineHelpButtonCaption => Strings.SettingsOnlineHelpButtonCaption;

        /// <summary>
        /// Hidden when the app strings give no help URL, whether null or empty.
        /// </summary>
        public bool IsOnlineHelpButtonVisible => !string.IsNullOrEmpty(_appSpecificStrings.OnlineHelpUrl);

        public ICommand OnlineHelpButtonCommand { get; }

        public string PrivacyPolicyButtonCaption => Strings.PrivacyPolicyButtonCaption;

        public ICommand ShowPrivacyPolicyHtmlViewCommand { get; }

        public string ShowLicensesButtonText => Strings.ShowLicensesButton;

        public ICommand ShowThirdPartyLibraryHtmlViewCommand { get; }

        public string SessionListButtonCaption => Strings.SessionListDisplayButtonLabel;

        public bool SessionListButtonVisible => !_session.Temporary;

        public ICommand ShowSessionListCommand { get; }

        public string LogoutButtonCaption => Strings.SettingsLogoutButtonLabel;

        public IAsyncCommand LogoutCommand { get; }
        #endregion

        public override async Task LoadInitialAsync(DorvaLin.Core.Framework.Context.IContext context)
        {
            await base.LoadInitialAsync(context);

            // The feature flag is checked first, so the service is asked about availability only
            // when the feature is available.
            NotificationSettingsVisible = _featureSet.PushNotifications.IsAvailable && await _pushNotificationService.IsAvailableAsync();
            if (NotificationSettingsVisible)
            {
                // Written to the field rather than the property, so loading the state doesn't
                // start a switch.
                _notificationsEnabled = await _pushNotificationService.IsEnabledAsync();
                OnPropertyChanged(nameof(NotificationsEnabled));
            }
        }

        public override void OnUnload()
        {
            // After this, the services no longer call back into this view model.
            _synchronizationManager.SyncStateChanged -= OnSyncStateChanged;
            _addressBookImportService.ImportStatusChanged -= OnImportStatusChanged;
            _pushNotificationService.EnabledStateChanged -= OnPushNotificationsEnabledStateChanged;

            base.OnUnload();
        }

        #region Selections
        private string GetStartingAppDisplayValue()
        {
            // Falls back to the root group's title when the stored URL doesn't parse or names no
            // known item. The result is null when there is no root group either.
            return AppNetworkItemReference.TryCreateFromUrl(_settings.StartApp.Value, out var reference)
                   && _appNetworkItemRepository.TryGetItem(reference, out var item)
                ? item.Title
                : _appNetworkItemRepository.RootGroup?.Title;
        }

        private async Task SelectStartingAppAsync()
        {
            var builder = _selectorPopupBuilderFactory.CreateSingleSelect<IAppNetworkItem>()
                                                      .WithCaption(Strings.StartAppCaption)
                                                      .WithCancelButton();
            // Used only to mark the stored start app in the list; the parse result itself isn't
            // checked.
            AppNetworkItemReference.TryCreateFromUrl(_settings.StartApp.Value, out var currentReference);
            // Groups are selectable too, and they are listed before their contents in depth-first
            // order.
            foreach (var item in GetAppNetworkItems(_appNetworkItemRepository.RootGroup))
            {
                builder.WithItem(item.Title, item, item.Reference.Equals(currentReference));
            }

            var result = await builder.Build().ShowAsync();
            // A cancel, or a selection without a value, leaves the setting unchanged.
            if (result.Type == SelectorPopupResultType.Selected && result.Value != null)
            {
                _settings.StartApp.Value = result.Value.Reference.Url;
            }
        }

        /// <summary>
        /// The group itself and everything below it, groups before their items.
        /// </summary>
        private static IEnumerable<IAppNetworkItem> GetAppNetworkItems(IGroupAppNetworkItem group)
        {
            // A missing root group yields an empty list rather than failing.
            if (group == null)
                yield break;

            yield return group;
            foreach (var child in group.Children)
            {
                if (child is IGroupAppNetworkItem childGroup)
                {
                    // Recursive. For example, root R holding group G (with item a) and then item b
                    // yields R, G, a, b.
                    foreach (var item in GetAppNetworkItems(childGroup))
                        yield return item;
                }
                else
                {
                    yield return child;
                }
            }
        }

        private async Task SelectDefaultImageQualityAsync()
        {
            var current = ImageQualityValue.Get(_settings.UserSetDefaultImageQuality.Value);
            var builder = _selectorPopupBuilderFactory.CreateSingleSelect<ImageQualityValue>()
                                                      .WithCaption(Strings.DefaultImageQualitySettingCaption)
                                                      .WithCancelButton();
            // Three fixed choices. The stored type is mapped through ImageQualityValue.Get so the
            // current one can be marked.
            foreach (var value in new[] { ImageQualityValue.Small, ImageQualityValue.Medium, ImageQualityValue.Original })
            {
                builder.WithItem(value.Name, value, value.Equals(current));
            }

            var result = await builder.Build().ShowAsync();
            if (result.Type == SelectorPopupResultType.Selected && result.Value != null)
            {
                _settings.UserSetDefaultImageQuality.Value = result.Value.ImageQualityType;
            }
        }

        private string GetLanguageDisplayValue()
        {
            if (_settings.FollowDeviceLanguage.Value)
                return Strings.SettingsLanguageSelectionDeviceLanguage;

            var languageOverride = _settings.LanguageOverride.Value;
            // An override the server doesn't list is shown by its raw key, which may be null.
            return _languageService.SupportedLanguages.FirstOrDefault(language => language.Key == languageOverride)?.DisplayValue ?? languageOverride;
        }

        /// <summary>
        /// The device's language or one the server supports; the new language takes effect with the
        /// next login, so the change logs out after the user agrees.
        /// </summary>
        private async Task SelectLanguageAsync()
        {
            var builder = _selectorPopupBuilderFactory.CreateSingleSelect<ServerSupportedLanguage>()
                                                      .WithCaption(Strings.SettingsLanguageSelectionDialogPopupCaption)
                                                      .WithCancelButton()
                                                      .WithItem(Strings.SettingsLanguageSelectionDeviceLanguage, null, _settings.FollowDeviceLanguage.Value);
            foreach (var language in _languageService.SupportedLanguages)
            {
                builder.WithItem(language.DisplayValue, language,
                    !_settings.FollowDeviceLanguage.Value && language.Key == _settings.LanguageOverride.Value);
            }

            // Unlike the other selectors, a null value is a valid choice here, so only the result
            // type is checked.
            var result = await builder.Build().ShowAsync();
            if (result.Type != SelectorPopupResultType.Selected)
                return;

            var automaticLanguage = result.Value == null;
            var languageOverride = result.Value?.Key;
            // Nothing changes when the mode is the same and, for a fixed language, the key too.
            // Picking the language already set therefore returns here without the logout prompt.
            if (automaticLanguage == _settings.FollowDeviceLanguage.Value && (automaticLanguage || languageOverride == _settings.LanguageOverride.Value))
                return;

            var dialog = DialogBuilder.CreateDialog(Strings.SettingsLanguageSelectionDialogCaption, Strings.SettingsLanguageSelectionLogoutDialog)
                                      .WithPositiveAction(Strings.DialogYesButtonText)
                                      .WithNegativeAction(Strings.DialogNoButtonText)
                                      .Build();
            // Declining keeps the old settings, since nothing has been written before this point.
            if (await _dialogManager.ShowDialogAsync(dialog) != DialogResult.Positive)
                return;

            _settings.FollowDeviceLanguage.Value = automaticLanguage;
            // For the device language, the override is stored as null.
            _settings.LanguageOverride.Value = languageOverride;
            _languageService.SetLanguage(automaticLanguage, languageOverride);

            // Ends the session with the same logout reason the logout button uses.
            await _appViewModel.FinishSessionAsync(AppSessionFinishReason.Logout);
        }

        private async Task SelectSessionSecurityAsync()
        {
            // The offered types depend on the session's owner and its server password verifier.
            var availableTypes = await _sessionSecurityConfigurator.GetAvailableTypesAsync(_session.Owner, _session.ServerPasswordVerifier);

            var builder = _selectorPopupBuilderFactory.CreateSingleSelect<ISessionSecuritySelectorItem>()
                                                      .WithCaption(Strings.SettingsSecurityVerificationTitle)
                                                      .WithCancelButton();
            foreach (var securityType in availableTypes)
            {
                builder.WithItem(GetSessionSecurityCaption(securityType), new SessionSecuritySelectorItem(securityType),
                    securityType == _appSessionConfigurator.CurrentSecurityType);
            }

            var result = await builder.Build().ShowAsync();
            // A cancel, an empty value, or the type already in use ends here, so reselecting the
            // current type asks for nothing.
            if (result.Type != SelectorPopupResultType.Selected || result.Value == null
                || result.Value.SessionSecurityType == _appSessionConfigurator.CurrentSecurityType)
                return;

            // The configurator asks for the new PIN, biometrics or password; null when the user
            // cancels it, and then the current security stays.
            var sessionSecurity = await _sessionSecurityConfigurator.ConfigureAsync(result.Value.SessionSecurityType, _session.ServerPasswordVerifier);
            if (sessionSecurity != null)
            {
                // Only a completed configuration is stored, and the row then rereads the
                // configurator's current type.
                await _appSessionConfigurator.StoreSecurityAsync(sessionSecurity);
            }
        }

        private static string GetSessionSecurityCaption(SessionSecurityType securityType)
        {
            switch (securityType)
            {
                case SessionSecurityType.ServerPassword:
                    return Strings.SettingsSecurityVerificationTypeServerPassword;
                case SessionSecurityType.Pin:
                    return Strings.SettingsSecurityVerificationTypePin;
                case SessionSecurityType.Biometrics:
                    return Strings.SettingsSecurityVerificationTypeBiometrics;
                // Any other value shows the caption for no verification.
                default:
                    return Strings.SettingsSecurityVerificationTypeNone;
            }
        }

        /// <summary>
        /// A selector item for one security type. Its name uses the same captions as the row, so
        /// the list and the row match.
        /// </summary>
        private sealed class SessionSecuritySelectorItem : ISessionSecuritySelectorItem
        {
            public SessionSecuritySelectorItem(SessionSecurityType sessionSecurityType)
            {
                SessionSecurityType = sessionSecurityType;
            }

            public SessionSecurityType SessionSecurityType { get; }

            public string Id => SessionSecurityType.ToString();

            public string Name => GetSessionSecurityCaption(SessionSecurityType);

            public ICrossImage Icon => null;

            public Color Color => Color.Transparent;
        }
        #endregion

        #region Notifications, offline and synchronization
        private async Task SwitchNotificationsAsync(bool enable)
        {
            // Turned back on in the finally block, after the real state has been read.
            NotificationSettingsEnabled = false;
            try
            {
                if (enable)
                    await _pushNotificationService.EnableAsync(PushNotificationOptions.OpenSystemSettingsIfDisabled);
                else
                    await _pushNotificationService.DisableAsync();
            }
            catch (Exception e)
            {
                // The failure is only logged. The finally block then shows the service's actual
                // state.
                Logger.Error("Switching the push notifications failed.", e);
            }
            finally
            {
                // Written to the field, bypassing the setter, so correcting the shown state
                // doesn't start another switch.
                _notificationsEnabled = await _pushNotificationService.IsEnabledAsync();
                OnPropertyChanged(nameof(NotificationsEnabled));
                NotificationSettingsEnabled = true;
            }
        }

        private void OnPushNotificationsEnabledStateChanged(object sender, EventArgs e)
        {
            // The refresh is posted through the main thread dispatcher, as in the other event
            // handlers here.
            _mainThreadDispatcher.Post(async () =>
            {
                _notificationsEnabled = await _pushNotificationService.IsEnabledAsync();
                OnPropertyChanged(nameof(NotificationsEnabled));
            });
        }

        /// <summary>
        /// Switching on starts the offline data's first synchronization; switching off removes the
        /// offline data, after the user agrees.
        /// </summary>
        private async Task SwitchOfflineAsync(bool enable)
        {
            if (enable)
            {
                // Enabling is synchronous, so the manager's flag is already on when QueueSyncAsync
                // checks it.
                _offlineManager.EnableOffline();
                await QueueSyncAsync(SyncTrigger.OfflineEnabled);
            }
            else
            {
                var dialog = DialogBuilder.CreateDialog(Strings.DialogHintTitle, Strings.SettingsDisableOfflineDialogText)
                                          .WithPositiveAction(Strings.SettingsDisableOfflineDialogPositiveLabel)
                                          .WithNegativeAction(Strings.SettingsDisableOfflineDialogNegativeLabel)
                                          .Build();
                // Declining leaves offline on; the notifications below still run, so the switch
                // returns to on.
                if (await _dialogManager.ShowDialogAsync(dialog) == DialogResult.Positive)
                {
                    await _offlineManager.DisableOfflineAsync();
                }
            }

            // Runs in every case, whether enabling, disabling or declining, and notifies each
            // property that depends on the offline state.
            OnOfflineStateChanged();
        }

        private void OnOfflineStateChanged()
        {
            OnPropertyChanged(nameof(OfflineEnabled));
            OnPropertyChanged(nameof(DossierOfflineSyncSwitchVisible));
            OnPropertyChanged(nameof(MobileSyncCapable));
            OnPropertyChanged(nameof(SyncNowButtonVisible));
            OnPropertyChanged(nameof(LastSyncedLabelVisible));
            OnPropertyChanged(nameof(LastSyncedLabel));
            OnPropertyChanged(nameof(SyncDetailsButtonVisible));
        }

        private Task SyncDataAsync()
        {
            // The sync now button's request, marked with the manual trigger.
            return QueueSyncAsync(SyncTrigger.Manual);
        }

        private async Task QueueSyncAsync(SyncTrigger syncTrigger)
        {
            // A guard shared by the manual sync, the offline switch and both dossier settings.
            if (!_offlineManager.Enabled)
                return;

            try
            {
                // Every queued sync has full type and full scope; only the trigger differs between
                // callers.
                await _synchronizationManager.QueueSync(new SyncConfig(SyncType.Full, SyncScope.Full, syncTrigger));
            }
            catch (Exception e)
            {
                // A failure to queue is only logged, and the caller completes normally.
                Logger.Error("Queueing the synchronization failed.", e);
            }
        }

        private void OnSyncStateChanged(object sender, SyncExecutionStateChangedEventArgs eventArgs)
        {
            // The run's own state: when it reports its end, the manager still holds its lock.
            _mainThreadDispatcher.Post(() => SyncIsRunning = eventArgs.NewState == SyncExecutionState.Running);
        }

        /// <summary>
        /// The record types whose dossiers are kept offline; a changed choice is synchronized.
        /// </summary>
        private async Task SelectDossierOfflineSyncTypesAsync()
        {
            // The form receives the settings and OpenSync configuration. The two buttons call the
            // form's own cancel and apply.
            var formContent = new SyncDossierTypesSelectorFormContent(_objectTypeDefinitionRepository, _imageProviders, _settings,
                _objectTypeDefinitionRepository.ObjectTypeNames, _openSyncConfiguration);
            var buttons = new DialogPopupButton[]
            {
                new DialogPopupAsyncActionButton(Strings.DialogCancel, DialogPopupButtonType.Negative, popup => formContent.CancelAsync()),
                new DialogPopupAsyncActionButton(Strings.DialogOkButtonText, DialogPopupButtonType.Positive, popup => formContent.ApplyAsync())
            };

            var result = await _customPopupFactory.CreateDialogPopup(formContent, Strings.SettingsDossierRecordTypesButton, buttons).ShowModalAsync();
            // Without a result holding a selection, nothing is stored or synchronized.
            if (result != null && result.TryGetResultObject(out ObjectTypeSelectionResult selection))
            {
                _settings.DossierOfflineSyncTypes.Value = selection.ObjectTypeNames;
                // The new types are stored before the sync is queued.
                await QueueSyncAsync(SyncTrigger.ConfigurationChanged);
            }
        }

        private async Task ShowSyncDetailsAsync()
        {
            var formContent = new SyncDetailsFormContent(_applicationStates);
            await _customPopupFactory.CreateDialogPopup(formContent, Strings.SettingsSyncStatusDialogTitle,
                new DialogPopupButton[] { new DialogPopupCloseButton() }).ShowModalAsync();
        }
        #endregion

        #region Address book import and session actions
        private IReadOnlyList<string> GetLastAddressImportInfo()
        {
            // A null message from the service becomes an empty list, so the visibility test gets a
            // Count of 0.
            return _addressBookImportService.GetLastAddressImportInfoMessage()?.ToList() ?? new List<string>();
        }

        private void DismissAddressImportInfoMessage()
        {
            _addressBookImportService.DismissLastAddressImportInfoMessage();
            // The service has cleared the message; the lines and their visibility are refreshed
            // here because no event is awaited.
            OnAddressImportInfoChanged();
        }

        private void OnImportStatusChanged(object sender, bool importIsRunning)
        {
            // The running flag passed with the event is not used; ImportIsRunning rereads the
            // service instead.
            _mainThreadDispatcher.Post(() =>
            {
                OnPropertyChanged(nameof(ImportIsRunning));
                OnAddressImportInfoChanged();
            });
        }

        private void OnAddressImportInfoChanged()
        {
            OnPropertyChanged(nameof(AddressBookImportInfoMessageVisible));
            OnPropertyChanged(nameof(LastAddressImportInfoFirstLine));
            OnPropertyChanged(nameof(LastAddressImportInfoSecondLine));
        }

        private async Task SendAppProtocolAsync()
        {
            try
            {
                // An export failure is only logged, and nothing here shows it to the user.
                await LogManager.ExportLogsAsync(_storageProvider);
            }
            catch (Exception e)
            {
                Logger.Error("Failed to send logs.", e);
            }
        }

        /// <summary>
        /// The app's own HTML pages (privacy policy, third party licences) in a dialog.
        /// </summary>
        private async Task ShowHtmlViewAsync(IBaseWidgetDefinition htmlViewDefinition, string caption)
        {
            // Unlike the sync dialogs, which use the default, these pages turn autoHeight off.
            await _customPopupFactory.CreateDialogPopup(new HtmlViewFormContent(htmlViewDefinition), caption,
                new DialogPopupButton[] { new DialogPopupCloseButton() }, autoHeight: false).ShowModalAsync();
        }

        /// <summary>
        /// Custom form content whose only root widget is the given HTML view; it keeps no state to
        /// set up or release.
        /// </summary>
        private sealed class HtmlViewFormContent : ICustomFormContent
        {
            private readonly IBaseWidgetDefinition _htmlViewDefinition;

            public HtmlViewFormContent(IBaseWidgetDefinition htmlViewDefinition)
            {
                _htmlViewDefinition = htmlViewDefinition;
            }

            public void Configure(ICustomFormConfigurator configurator)
            {
                configurator.WithRootWidget(() => configurator.AddWidget(_htmlViewDefinition));
            }

            public void OnFormCreated(ICustomForm customForm)
            {
            }

            public void OnFormUnloading()
            {
            }
        }

        private async Task LogoutAsync()
        {
            // The confirmation prompt is given the session's owner, and only a confirmed prompt
            // ends the session.
            if (await AppSessionUtils.AskForLogoutConfirmationAsync(_dialogManager, _session.Owner))
            {
                await _appViewModel.FinishSessionAsync(AppSessionFinishReason.Logout);
            }
        }
        #endregion
    }
}
