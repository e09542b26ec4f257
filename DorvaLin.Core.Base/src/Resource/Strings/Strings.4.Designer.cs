namespace DorvaLin.Core.Base.Resource.Strings {
    public partial class Strings {

        public static string SecurityVerificationPinBlockedXMinuteYSecond {
            get {
                return ResourceManager.GetString("SecurityVerificationPinBlockedXMinuteYSecond", resourceCulture);
            }
        }
        
        public static string SecurityVerificationPinBlockedXSecond {
            get {
                return ResourceManager.GetString("SecurityVerificationPinBlockedXSecond", resourceCulture);
            }
        }

        public static string SecurityVerificationPinTitle {
            get {
                return ResourceManager.GetString("SecurityVerificationPinTitle", resourceCulture);
            }
        }
        
        public static string SecurityVerificationPinWrongError {
            get {
                return ResourceManager.GetString("SecurityVerificationPinWrongError", resourceCulture);
            }
        }
        
        public static string SecurityVerificationServerPasswordContinueButton {
            get {
                return ResourceManager.GetString("SecurityVerificationServerPasswordContinueButton", resourceCulture);
            }
        }
        
        public static string SecurityVerificationServerPasswordTitle {
            get {
                return ResourceManager.GetString("SecurityVerificationServerPasswordTitle", resourceCulture);
            }
        }
        
        public static string SecurityVerificationServerPasswordWrongError {
            get {
                return ResourceManager.GetString("SecurityVerificationServerPasswordWrongError", resourceCulture);
            }
        }
        
        public static string ServerLabel {
            get {
                return ResourceManager.GetString("ServerLabel", resourceCulture);
            }
        }
        
        public static string ServerRedirectionNotification {
            get {
                return ResourceManager.GetString("ServerRedirectionNotification", resourceCulture);
            }
        }
        
        public static string SessionListCaption {
            get {
                return ResourceManager.GetString("SessionListCaption", resourceCulture);
            }
        }
        
        public static string SessionListDisplayButtonLabel {
            get {
                return ResourceManager.GetString("SessionListDisplayButtonLabel", resourceCulture);
            }
        }
        
        public static string SessionListEntryBrowser {
            get {
                return ResourceManager.GetString("SessionListEntryBrowser", resourceCulture);
            }
        }
        
        public static string SessionListEntryCurrentSession {
            get {
                return ResourceManager.GetString("SessionListEntryCurrentSession", resourceCulture);
            }
        }
        
        public static string SessionListEntryDevice {
            get {
                return ResourceManager.GetString("SessionListEntryDevice", resourceCulture);
            }
        }
        
        public static string SessionListEntryExternalProvider {
            get {
                return ResourceManager.GetString("SessionListEntryExternalProvider", resourceCulture);
            }
        }
        
        public static string SessionListEntryFirstAccess {
            get {
                return ResourceManager.GetString("SessionListEntryFirstAccess", resourceCulture);
            }
        }
        
        public static string SessionListEntryLastRenewal {
            get {
                return ResourceManager.GetString("SessionListEntryLastRenewal", resourceCulture);
            }
        }
        
        public static string SessionListEntryLogoffButtonLabel {
            get {
                return ResourceManager.GetString("SessionListEntryLogoffButtonLabel", resourceCulture);
            }
        }
        
        public static string SessionListEntryOperatingSystem {
            get {
                return ResourceManager.GetString("SessionListEntryOperatingSystem", resourceCulture);
            }
        }
        
        public static string SessionListEntryScopes {
            get {
                return ResourceManager.GetString("SessionListEntryScopes", resourceCulture);
            }
        }
        
        public static string SessionListLogOffAllSessionsCommandLabel {
            get {
                return ResourceManager.GetString("SessionListLogOffAllSessionsCommandLabel", resourceCulture);
            }
        }
        
        public static string SessionListLogOffAllSessionsQuestion {
            get {
                return ResourceManager.GetString("SessionListLogOffAllSessionsQuestion", resourceCulture);
            }
        }
        
        public static string SessionSecurityConfigureBiometrics {
            get {
                return ResourceManager.GetString("SessionSecurityConfigureBiometrics", resourceCulture);
            }
        }
        
        public static string SessionSecurityConfigureNoSecurity {
            get {
                return ResourceManager.GetString("SessionSecurityConfigureNoSecurity", resourceCulture);
            }
        }
        
        public static string SessionSecurityConfigurePassword {
            get {
                return ResourceManager.GetString("SessionSecurityConfigurePassword", resourceCulture);
            }
        }
        
        public static string SessionSecurityConfigurePin {
            get {
                return ResourceManager.GetString("SessionSecurityConfigurePin", resourceCulture);
            }
        }
        
        public static string SettingsAlwaysSendCrashSwitchLabel {
            get {
                return ResourceManager.GetString("SettingsAlwaysSendCrashSwitchLabel", resourceCulture);
            }
        }
        
        public static string SettingsAppInfoCaption {
            get {
                return ResourceManager.GetString("SettingsAppInfoCaption", resourceCulture);
            }
        }
        
        public static string SettingsAppVersionLabel {
            get {
                return ResourceManager.GetString("SettingsAppVersionLabel", resourceCulture);
            }
        }
        
        public static string SettingsCockiptAvailabilityOnlyOpen {
            get {
                return ResourceManager.GetString("SettingsCockiptAvailabilityOnlyOpen", resourceCulture);
            }
        }
        
        public static string SettingsCockpitAvailabilitySectionCaption {
            get {
                return ResourceManager.GetString("SettingsCockpitAvailabilitySectionCaption", resourceCulture);
            }
        }
        
        public static string SettingsDefaultAppsSectionCaption {
            get {
                return ResourceManager.GetString("SettingsDefaultAppsSectionCaption", resourceCulture);
            }
        }
        
        public static string SettingsDefaultMapAppSelectionCaption {
            get {
                return ResourceManager.GetString("SettingsDefaultMapAppSelectionCaption", resourceCulture);
            }
        }
        
        public static string SettingsDeveloperOptionsEnableWebContentInspectionCaption {
            get {
                return ResourceManager.GetString("SettingsDeveloperOptionsEnableWebContentInspectionCaption", resourceCulture);
            }
        }
        
        public static string SettingsDeveloperOptionsTitle {
            get {
                return ResourceManager.GetString("SettingsDeveloperOptionsTitle", resourceCulture);
            }
        }
        
        public static string SettingsDeveloperOptionsWebOptionsGroupCaption {
            get {
                return ResourceManager.GetString("SettingsDeveloperOptionsWebOptionsGroupCaption", resourceCulture);
            }
        }

		public static string SettingsDisableOfflineDialogNegativeLabel
		{
			get
			{
				return ResourceManager.GetString("SettingsDisableOfflineDialogNegativeLabel", resourceCulture);
			}
		}

		public static string SettingsDisableOfflineDialogPositiveLabel
		{
			get
			{
				return ResourceManager.GetString("SettingsDisableOfflineDialogPositiveLabel", resourceCulture);
			}
		}

		public static string SettingsDisableOfflineDialogText
		{
			get
			{
				return ResourceManager.GetString("SettingsDisableOfflineDialogText", resourceCulture);
			}
		}

		public static string SettingsDossierOfflineSyncSwitchCaption {
            get {
                return ResourceManager.GetString("SettingsDossierOfflineSyncSwitchCaption", resourceCulture);
            }
        }
        
        public static string SettingsDossierRecordTypesButton {
            get {
                return ResourceManager.GetString("SettingsDossierRecordTypesButton", resourceCulture);
            }
        }
        
        public static string SettingsDossierRecordTypesDialogMessage {
            get {
                return ResourceManager.GetString("SettingsDossierRecordTypesDialogMessage", resourceCulture);
            }
        }
        
        public static string SettingsImageSettingsSectionCaption {
            get {
                return ResourceManager.GetString("SettingsImageSettingsSectionCaption", resourceCulture);
            }
        }
        
        public static string SettingsInAppName {
            get {
                return ResourceManager.GetString("SettingsInAppName", resourceCulture);
            }
        }
        
        public static string SettingsLanguageSectionCaption {
            get {
                return ResourceManager.GetString("SettingsLanguageSectionCaption", resourceCulture);
            }
        }
        
        public static string SettingsLanguageSelectionDeviceLanguage {
            get {
                return ResourceManager.GetString("SettingsLanguageSelectionDeviceLanguage", resourceCulture);
            }
        }
        
        public static string SettingsLanguageSelectionDialogCaption {
            get {
                return ResourceManager.GetString("SettingsLanguageSelectionDialogCaption", resourceCulture);
            }
        }
        
        public static string SettingsLanguageSelectionDialogPopupCaption {
            get {
                return ResourceManager.GetString("SettingsLanguageSelectionDialogPopupCaption", resourceCulture);
            }
        }
        
        public static string SettingsLanguageSelectionLogoutDialog {
            get {
                return ResourceManager.GetString("SettingsLanguageSelectionLogoutDialog", resourceCulture);
            }
        }
        
        public static string SettingsLanguageSelectionSyncFailedMessage {
            get {
                return ResourceManager.GetString("SettingsLanguageSelectionSyncFailedMessage", resourceCulture);
            }
        }
        
        public static string SettingsLanguageSelectionSyncOfflineDataDialog {
            get {
                return ResourceManager.GetString("SettingsLanguageSelectionSyncOfflineDataDialog", resourceCulture);
            }
        }

        public static string SettingsLastSyncNeverText {
            get {
                return ResourceManager.GetString("SettingsLastSyncNeverText", resourceCulture);
            }
        }
        
        public static string SettingsLastSyncText {
            get {
                return ResourceManager.GetString("SettingsLastSyncText", resourceCulture);
            }
        }
        
        public static string SettingsLogoutButtonLabel {
            get {
                return ResourceManager.GetString("SettingsLogoutButtonLabel", resourceCulture);
            }
        }
        
        public static string SettingsOfflineFormLabel {
            get {
                return ResourceManager.GetString("SettingsOfflineFormLabel", resourceCulture);
            }
        }
        
        public static string SettingsOfflineMobileSyncCaption {
            get {
                return ResourceManager.GetString("SettingsOfflineMobileSyncCaption", resourceCulture);
            }
        }
        
        public static string SettingsOfflineSyncCaption {
            get {
                return ResourceManager.GetString("SettingsOfflineSyncCaption", resourceCulture);
            }
        }
        
        public static string SettingsPreferCompatibleImageFormatLabel {
            get {
                return ResourceManager.GetString("SettingsPreferCompatibleImageFormatLabel", resourceCulture);
            }
        }
        
        public static string SettingsReloadCustomizationsButton {
            get {
                return ResourceManager.GetString("SettingsReloadCustomizationsButton", resourceCulture);
            }
        }
        
        public static string SettingsReloadCustomizationsDialogMessage {
            get {
                return ResourceManager.GetString("SettingsReloadCustomizationsDialogMessage", resourceCulture);
            }
        }
        
        public static string SettingsSecurityVerificationTitle {
            get {
                return ResourceManager.GetString("SettingsSecurityVerificationTitle", resourceCulture);
            }
        }
        
        public static string SettingsSecurityVerificationTypeBiometrics {
            get {
                return ResourceManager.GetString("SettingsSecurityVerificationTypeBiometrics", resourceCulture);
            }
        }
        
        public static string SettingsSecurityVerificationTypeNone {
            get {
                return ResourceManager.GetString("SettingsSecurityVerificationTypeNone", resourceCulture);
            }
        }
        
        public static string SettingsSecurityVerificationTypePin {
            get {
                return ResourceManager.GetString("SettingsSecurityVerificationTypePin", resourceCulture);
            }
        }
        
        public static string SettingsSecurityVerificationTypeServerPassword {
            get {
                return ResourceManager.GetString("SettingsSecurityVerificationTypeServerPassword", resourceCulture);
            }
        }
        
        public static string SettingsSelectionDialogPopupCaption {
            get {
                return ResourceManager.GetString("SettingsSelectionDialogPopupCaption", resourceCulture);
            }
        }
        
        public static string SettingsServerInfoCaption {
            get {
                return ResourceManager.GetString("SettingsServerInfoCaption", resourceCulture);
            }
        }
        
        public static string SettingsServerPortLabel {
            get {
                return ResourceManager.GetString("SettingsServerPortLabel", resourceCulture);
            }
        }
        
        public static string SettingsServerVersionLabel {
            get {
                return ResourceManager.GetString("SettingsServerVersionLabel", resourceCulture);
            }
        }
        
        public static string SettingsSyncFinishedText {
            get {
                return ResourceManager.GetString("SettingsSyncFinishedText", resourceCulture);
            }
        }
        
        public static string SettingsSyncNowText {
            get {
                return ResourceManager.GetString("SettingsSyncNowText", resourceCulture);
            }
        }
        
        public static string SettingsSyncRunningText {
            get {
                return ResourceManager.GetString("SettingsSyncRunningText", resourceCulture);
            }
        }
        
        public static string SettingsSyncSectionCaption {
            get {
                return ResourceManager.GetString("SettingsSyncSectionCaption", resourceCulture);
            }
        }
        
        public static string SettingsSyncShowDetailsButton {
            get {
                return ResourceManager.GetString("SettingsSyncShowDetailsButton", resourceCulture);
            }
        }
        
        public static string SettingsSyncStatusDatasetCockpit {
            get {
                return ResourceManager.GetString("SettingsSyncStatusDatasetCockpit", resourceCulture);
            }
        }
        
        public static string SettingsSyncStatusDatasetDossier {
            get {
                return ResourceManager.GetString("SettingsSyncStatusDatasetDossier", resourceCulture);
            }
        }
        
        public static string SettingsSyncStatusDatasetMultipleFullySynchronized {
            get {
                return ResourceManager.GetString("SettingsSyncStatusDatasetMultipleFullySynchronized", resourceCulture);
            }
        }
        
        public static string SettingsSyncStatusDatasetMultiplePartiallySynchronized {
            get {
                return ResourceManager.GetString("SettingsSyncStatusDatasetMultiplePartiallySynchronized", resourceCulture);
            }
        }
        
        public static string SettingsSyncStatusDatasetNotSynchronized {
            get {
                return ResourceManager.GetString("SettingsSyncStatusDatasetNotSynchronized", resourceCulture);
            }
        }
        
        public static string SettingsSyncStatusDatasetOneFullySynchronized {
            get {
                return ResourceManager.GetString("SettingsSyncStatusDatasetOneFullySynchronized", resourceCulture);
            }
        }
        
        public static string SettingsSyncStatusDatasetOnePartiallySynchronized {
            get {
                return ResourceManager.GetString("SettingsSyncStatusDatasetOnePartiallySynchronized", resourceCulture);
            }
        }
        
        public static string SettingsSyncStatusDatasetRecords {
            get {
                return ResourceManager.GetString("SettingsSyncStatusDatasetRecords", resourceCulture);
            }
        }
        
        public static string SettingsSyncStatusDatasetViewContent {
            get {
                return ResourceManager.GetString("SettingsSyncStatusDatasetViewContent", resourceCulture);
            }
        }
        
        public static string SettingsSyncStatusDialogTitle {
            get {
                return ResourceManager.GetString("SettingsSyncStatusDialogTitle", resourceCulture);
            }
        }
        
        public static string SettingsSyncStatusOfflineRecordsLimitReachedWarningMessage {
            get {
                return ResourceManager.GetString("SettingsSyncStatusOfflineRecordsLimitReachedWarningMessage", resourceCulture);
            }
        }
        
        public static string ShareDataRecordDeepLinkCopiedToClipboardMessage {
            get {
                return ResourceManager.GetString("ShareDataRecordDeepLinkCopiedToClipboardMessage", resourceCulture);
            }
        }
        
        public static string ShowLicensesButton {
            get {
                return ResourceManager.GetString("ShowLicensesButton", resourceCulture);
            }
        }
        
        public static string SingularAddress {
            get {
                return ResourceManager.GetString("SingularAddress", resourceCulture);
            }
        }
        
        public static string SingularJob {
            get {
                return ResourceManager.GetString("SingularJob", resourceCulture);
            }
        }
        
        public static string SingularProject {
            get {
                return ResourceManager.GetString("SingularProject", resourceCulture);
            }
        }
        
        public static string SkipAction {
            get {
                return ResourceManager.GetString("SkipAction", resourceCulture);
            }
        }
        
        public static string SmartTagsEditOfflineNotSupportedMessage {
            get {
                return ResourceManager.GetString("SmartTagsEditOfflineNotSupportedMessage", resourceCulture);
            }
        }
        
        public static string SmartTagsLabelPlural {
            get {
                return ResourceManager.GetString("SmartTagsLabelPlural", resourceCulture);
            }
        }
        
        public static string SmartTagsNewTagSuffix {
            get {
                return ResourceManager.GetString("SmartTagsNewTagSuffix", resourceCulture);
            }
        }
        
        public static string SmartVitaWorldLookingForFieldTitle {
            get {
                return ResourceManager.GetString("SmartVitaWorldLookingForFieldTitle", resourceCulture);
            }
        }
        
        public static string SmartVitaWorldOfferFieldTitle {
            get {
                return ResourceManager.GetString("SmartVitaWorldOfferFieldTitle", resourceCulture);
            }
        }
        
        public static string SmartVitaWorldSectionTitle {
            get {
                return ResourceManager.GetString("SmartVitaWorldSectionTitle", resourceCulture);
            }
        }
        
        public static string SslCertificateExpiredErrorMessage {
            get {
                return ResourceManager.GetString("SslCertificateExpiredErrorMessage", resourceCulture);
            }
        }
        
        public static string SslCertificateHostnameInvalidErrorMessage {
            get {
                return ResourceManager.GetString("SslCertificateHostnameInvalidErrorMessage", resourceCulture);
            }
        }
        
        public static string SslCertificateInvalidNameMessage {
            get {
                return ResourceManager.GetString("SslCertificateInvalidNameMessage", resourceCulture);
            }
        }
        
        public static string SslCertificateNotValidYetMessage {
            get {
                return ResourceManager.GetString("SslCertificateNotValidYetMessage", resourceCulture);
            }
        }
        
        public static string SslCertificateValidityTooLongMessage {
            get {
                return ResourceManager.GetString("SslCertificateValidityTooLongMessage", resourceCulture);
            }
        }
        
        public static string SslErrorAfterLoginMessageReLogin {
            get {
                return ResourceManager.GetString("SslErrorAfterLoginMessageReLogin", resourceCulture);
            }
        }
        
        public static string SslErrorAfterLoginMessageRestart {
            get {
                return ResourceManager.GetString("SslErrorAfterLoginMessageRestart", resourceCulture);
            }
        }
        
        public static string StartAppCaption {
            get {
                return ResourceManager.GetString("StartAppCaption", resourceCulture);
            }
        }
        
        public static string StartDateFieldDisplayName {
            get {
                return ResourceManager.GetString("StartDateFieldDisplayName", resourceCulture);
            }
        }
        
        public static string SublabelForSkippedMandatoryField {
            get {
                return ResourceManager.GetString("SublabelForSkippedMandatoryField", resourceCulture);
            }
        }
        
        public static string SublabelForSkippedRecommendedField {
            get {
                return ResourceManager.GetString("SublabelForSkippedRecommendedField", resourceCulture);
            }
        }
        
        public static string SuggestionAddCustomValuePlaceholder {
            get {
                return ResourceManager.GetString("SuggestionAddCustomValuePlaceholder", resourceCulture);
            }
        }
        
        public static string SuggestionSelectorAddNewItemSuffix {
            get {
                return ResourceManager.GetString("SuggestionSelectorAddNewItemSuffix", resourceCulture);
            }
        }
        
        public static string SuggestionSelectorSearchOrAddPlaceholder {
            get {
                return ResourceManager.GetString("SuggestionSelectorSearchOrAddPlaceholder", resourceCulture);
            }
        }
        
        public static string SuggestionSelectorSearchPlaceholder {
            get {
                return ResourceManager.GetString("SuggestionSelectorSearchPlaceholder", resourceCulture);
            }
        }
        
        public static string SurveyGeneratingDialogTitle {
            get {
                return ResourceManager.GetString("SurveyGeneratingDialogTitle", resourceCulture);
            }
        }
        
        public static string SwitchDocumentExtension {
            get {
                return ResourceManager.GetString("SwitchDocumentExtension", resourceCulture);
            }
        }
        
        public static string SwitchDocumentExtensionNotPossible {
            get {
                return ResourceManager.GetString("SwitchDocumentExtensionNotPossible", resourceCulture);
            }
        }
        
        public static string SyncAlreadyRunning {
            get {
                return ResourceManager.GetString("SyncAlreadyRunning", resourceCulture);
            }
        }

		public static string SyncRunningDialogCaption
		{
			get
			{
				return ResourceManager.GetString("SyncRunningDialogCaption", resourceCulture);
			}
		}
		
        public static string SyncRunningDialogText {
            get {
                return ResourceManager.GetString("SyncRunningDialogText", resourceCulture);
            }
        }
        
        public static string TableDisplayModeSwitchToColumnsTitle {
            get {
                return ResourceManager.GetString("TableDisplayModeSwitchToColumnsTitle", resourceCulture);
            }
        }

		public static string TableDisplayModeSwitchToSummaryTitle
		{
			get
			{
				return ResourceManager.GetString("TableDisplayModeSwitchToSummaryTitle", resourceCulture);
			}
		}

		public static string TableSearchButtonCaption
		{
			get
			{
				return ResourceManager.GetString("TableSearchButtonCaption", resourceCulture);
			}
		}

        public static string TaskMonitoredByCurrentUserCaption {
            get {
                return ResourceManager.GetString("TaskMonitoredByCurrentUserCaption", resourceCulture);
            }
        }
        
        public static string TaskMonitoredByNoOneCaption {
            get {
                return ResourceManager.GetString("TaskMonitoredByNoOneCaption", resourceCulture);
            }
        }
        
        public static string TaskMonitoredBySomeoneElseCaption {
            get {
                return ResourceManager.GetString("TaskMonitoredBySomeoneElseCaption", resourceCulture);
            }
        }
        
        public static string TextEditorApplyingChangesFailedMessage {
            get {
                return ResourceManager.GetString("TextEditorApplyingChangesFailedMessage", resourceCulture);
            }
        }
        
        public static string TextFieldProblemMessageEditFailedLoadingContentFromServer {
            get {
                return ResourceManager.GetString("TextFieldProblemMessageEditFailedLoadingContentFromServer", resourceCulture);
            }
        }
        
        public static string TextFieldProblemMessageEditLoadingFailed {
            get {
                return ResourceManager.GetString("TextFieldProblemMessageEditLoadingFailed", resourceCulture);
            }
        }
        
        public static string TextFieldProblemMessageEditMissingFormattedContentServerSupport {
            get {
                return ResourceManager.GetString("TextFieldProblemMessageEditMissingFormattedContentServerSupport", resourceCulture);
            }
        }
        
        public static string TextFieldProblemMessageEditNoRights {
            get {
                return ResourceManager.GetString("TextFieldProblemMessageEditNoRights", resourceCulture);
            }
        }
        
        public static string TextFieldProblemMessageEditUnsupportedFormat {
            get {
                return ResourceManager.GetString("TextFieldProblemMessageEditUnsupportedFormat", resourceCulture);
            }
        }
        
        public static string TextFieldProblemMessageReadFailedLoadingContentFromServer {
            get {
                return ResourceManager.GetString("TextFieldProblemMessageReadFailedLoadingContentFromServer", resourceCulture);
            }
        }
        
        public static string TextFieldProblemMessageReadLoadingFailed {
            get {
                return ResourceManager.GetString("TextFieldProblemMessageReadLoadingFailed", resourceCulture);
            }
        }
        
        public static string TextFieldProblemMessageReadMissingFormattedContentServerSupport {
            get {
                return ResourceManager.GetString("TextFieldProblemMessageReadMissingFormattedContentServerSupport", resourceCulture);
            }
        }
        
        public static string TextFieldProblemMessageReadNoRights {
            get {
                return ResourceManager.GetString("TextFieldProblemMessageReadNoRights", resourceCulture);
            }
        }
        
        public static string TextFieldProblemMessageReadUnsupportedFormat {
            get {
                return ResourceManager.GetString("TextFieldProblemMessageReadUnsupportedFormat", resourceCulture);
            }
        }
        
        public static string TextFieldShowAllAndEditButtonCaption {
            get {
                return ResourceManager.GetString("TextFieldShowAllAndEditButtonCaption", resourceCulture);
            }
        }
        
        public static string TextFieldShowAllButtonCaption {
            get {
                return ResourceManager.GetString("TextFieldShowAllButtonCaption", resourceCulture);
            }
        }
        
        public static string TicketLoadingSupportProjectFailedMessage {
            get {
                return ResourceManager.GetString("TicketLoadingSupportProjectFailedMessage", resourceCulture);
            }
        }
        
        public static string TicketNotifySubmitterDialogTitle {
            get {
                return ResourceManager.GetString("TicketNotifySubmitterDialogTitle", resourceCulture);
            }
        }
        
        public static string TicketNotifySubmitterOnCreateDialogMessage {
            get {
                return ResourceManager.GetString("TicketNotifySubmitterOnCreateDialogMessage", resourceCulture);
            }
        }
        
        public static string TicketNotifySubmitterOnCreateOfflineDialogMessage {
            get {
                return ResourceManager.GetString("TicketNotifySubmitterOnCreateOfflineDialogMessage", resourceCulture);
            }
        }
        
        public static string TicketNotifySubmitterOnEditDialogMessage {
            get {
                return ResourceManager.GetString("TicketNotifySubmitterOnEditDialogMessage", resourceCulture);
            }
        }
        
        public static string TicketNotifySubmitterOnEditOfflineDialogMessage {
            get {
                return ResourceManager.GetString("TicketNotifySubmitterOnEditOfflineDialogMessage", resourceCulture);
            }
        }
        
        public static string TicketOriginEmail {
            get {
                return ResourceManager.GetString("TicketOriginEmail", resourceCulture);
            }
        }
        
        public static string TicketOriginPhoneCall {
            get {
                return ResourceManager.GetString("TicketOriginPhoneCall", resourceCulture);
            }
        }
        
        public static string TicketProductVersionNotEntitledForSupportVersionSuffix {
            get {
                return ResourceManager.GetString("TicketProductVersionNotEntitledForSupportVersionSuffix", resourceCulture);
            }
        }
        
        public static string TimeCaption {
            get {
                return ResourceManager.GetString("TimeCaption", resourceCulture);
            }
        }
        
        public static string TimeFormatWithoutEndDate {
            get {
                return ResourceManager.GetString("TimeFormatWithoutEndDate", resourceCulture);
            }
        }
        
        public static string TimeRecordingCalendarNewTimeRecordFromHistoryCaption {
            get {
                return ResourceManager.GetString("TimeRecordingCalendarNewTimeRecordFromHistoryCaption", resourceCulture);
            }
        }
        
        public static string TimeRecordingCalendarNewTimeRecordFromHistoryDialogTitle {
            get {
                return ResourceManager.GetString("TimeRecordingCalendarNewTimeRecordFromHistoryDialogTitle", resourceCulture);
            }
        }
        
        public static string TimeRecordingCalendarNewTimeRecordTitle {
            get {
                return ResourceManager.GetString("TimeRecordingCalendarNewTimeRecordTitle", resourceCulture);
            }
        }
        
        public static string TimeRecordingCalendarTitle {
            get {
                return ResourceManager.GetString("TimeRecordingCalendarTitle", resourceCulture);
            }
        }

		public static string TimeRecordIsTooFarInTheFutureErrorMessage
		{
			get
			{
				return ResourceManager.GetString("TimeRecordIsTooFarInTheFutureErrorMessage", resourceCulture);
			}
		}

		public static string TimeRecordIsTooFarInThePastErrorMessage
		{
			get
			{
				return ResourceManager.GetString("TimeRecordIsTooFarInThePastErrorMessage", resourceCulture);
			}
		}

		public static string TimeUnitDayMultiple {
            get {
                return ResourceManager.GetString("TimeUnitDayMultiple", resourceCulture);
            }
        }
        
        public static string TimeUnitDaySingle {
            get {
                return ResourceManager.GetString("TimeUnitDaySingle", resourceCulture);
            }
        }
        
        public static string TimeUnitHourMultiple {
            get {
                return ResourceManager.GetString("TimeUnitHourMultiple", resourceCulture);
            }
        }
        
        public static string TimeUnitHourSingle {
            get {
                return ResourceManager.GetString("TimeUnitHourSingle", resourceCulture);
            }
        }
        
        public static string TimeUnitMinuteMultiple {
            get {
                return ResourceManager.GetString("TimeUnitMinuteMultiple", resourceCulture);
            }
        }
        
        public static string TimeUnitMinuteSingle {
            get {
                return ResourceManager.GetString("TimeUnitMinuteSingle", resourceCulture);
            }
        }
        
        public static string TimeUnitMonthMultiple {
            get {
                return ResourceManager.GetString("TimeUnitMonthMultiple", resourceCulture);
            }
        }
        
        public static string TimeUnitMonthSingle {
            get {
                return ResourceManager.GetString("TimeUnitMonthSingle", resourceCulture);
            }
        }
        
        public static string TimeUnitSuffixBefore {
            get {
                return ResourceManager.GetString("TimeUnitSuffixBefore", resourceCulture);
            }
        }
        
        public static string TimeUnitWeekMultiple {
            get {
                return ResourceManager.GetString("TimeUnitWeekMultiple", resourceCulture);
            }
        }
        
        public static string TimeUnitWeekSingle {
            get {
                return ResourceManager.GetString("TimeUnitWeekSingle", resourceCulture);
            }
        }
        
        public static string TimeUnitYearMultiple {
            get {
                return ResourceManager.GetString("TimeUnitYearMultiple", resourceCulture);
            }
        }
        
        public static string TimeUnitYearSingle {
            get {
                return ResourceManager.GetString("TimeUnitYearSingle", resourceCulture);
            }
        }
        
        public static string Today {
            get {
                return ResourceManager.GetString("Today", resourceCulture);
            }
        }
        
        public static string TodoWorkingStatusCompleted {
            get {
                return ResourceManager.GetString("TodoWorkingStatusCompleted", resourceCulture);
            }
        }
        
        public static string TodoWorkingStatusInProgress {
            get {
                return ResourceManager.GetString("TodoWorkingStatusInProgress", resourceCulture);
            }
        }
        
        public static string TodoWorkingStatusNotStarted {
            get {
                return ResourceManager.GetString("TodoWorkingStatusNotStarted", resourceCulture);
            }
        }
        
        public static string Tomorrow {
            get {
                return ResourceManager.GetString("Tomorrow", resourceCulture);
            }
        }
        
        public static string TooManyLoginAttemptsError {
            get {
                return ResourceManager.GetString("TooManyLoginAttemptsError", resourceCulture);
            }
        }

		public static string TrustSelfSignedCertificateContinueButton
		{
			get
			{
				return ResourceManager.GetString("TrustSelfSignedCertificateContinueButton", resourceCulture);
			}
		}

		public static string TrustSelfSignedCertificateMessageExpiresOn
		{
			get
			{
				return ResourceManager.GetString("TrustSelfSignedCertificateMessageExpiresOn", resourceCulture);
			}
		}

		public static string TrustSelfSignedCertificateMessageFirstPageCaption
		{
			get
			{
				return ResourceManager.GetString("TrustSelfSignedCertificateMessageFirstPageCaption", resourceCulture);
			}
		}

		public static string TrustSelfSignedCertificateMessageFirstPageForLogin
		{
			get
			{
				return ResourceManager.GetString("TrustSelfSignedCertificateMessageFirstPageForLogin", resourceCulture);
			}
		}

		public static string TrustSelfSignedCertificateMessageFirstPageForWebWidget
		{
			get
			{
				return ResourceManager.GetString("TrustSelfSignedCertificateMessageFirstPageForWebWidget", resourceCulture);
			}
		}

		public static string TrustSelfSignedCertificateMessageIssuer
		{
			get
			{
				return ResourceManager.GetString("TrustSelfSignedCertificateMessageIssuer", resourceCulture);
			}
		}

		public static string TrustSelfSignedCertificateMessageSecondPageCaption
		{
			get
			{
				return ResourceManager.GetString("TrustSelfSignedCertificateMessageSecondPageCaption", resourceCulture);
			}
		}

		public static string TrustSelfSignedCertificateMessageSecondPageForLogin
		{
			get
			{
				return ResourceManager.GetString("TrustSelfSignedCertificateMessageSecondPageForLogin", resourceCulture);
			}
		}

		public static string TrustSelfSignedCertificateMessageSecondPageForWebWidget
		{
			get
			{
				return ResourceManager.GetString("TrustSelfSignedCertificateMessageSecondPageForWebWidget", resourceCulture);
			}
		}

		public static string TrustSelfSignedCertificateMessageSubject
		{
			get
			{
				return ResourceManager.GetString("TrustSelfSignedCertificateMessageSubject", resourceCulture);
			}
		}

		public static string TrustSelfSignedCertificateMessageThumbprint
		{
			get
			{
				return ResourceManager.GetString("TrustSelfSignedCertificateMessageThumbprint", resourceCulture);
			}
		}
	}
}
