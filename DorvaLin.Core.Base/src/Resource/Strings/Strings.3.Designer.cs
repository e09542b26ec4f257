namespace DorvaLin.Core.Base.Resource.Strings {
    public partial class Strings {
        
        public static string ParentsWidgetNoParentText {
            get {
                return ResourceManager.GetString("ParentsWidgetNoParentText", resourceCulture);
            }
        }
        
        public static string ParentsWidgetSearchHint {
            get {
                return ResourceManager.GetString("ParentsWidgetSearchHint", resourceCulture);
            }
        }
        
        public static string ParentWidgetUnknownParent {
            get {
                return ResourceManager.GetString("ParentWidgetUnknownParent", resourceCulture);
            }
        }
        
        public static string ParticipantsWidgetCaption {
            get {
                return ResourceManager.GetString("ParticipantsWidgetCaption", resourceCulture);
            }
        }
        
        public static string PartsDefaultPartCaption {
            get {
                return ResourceManager.GetString("PartsDefaultPartCaption", resourceCulture);
            }
        }
        
        public static string PasswordChangedPageMessageText {
            get {
                return ResourceManager.GetString("PasswordChangedPageMessageText", resourceCulture);
            }
        }
        
        public static string PasswordChangedPageTitle {
            get {
                return ResourceManager.GetString("PasswordChangedPageTitle", resourceCulture);
            }
        }
        
        public static string PasswordLabel {
            get {
                return ResourceManager.GetString("PasswordLabel", resourceCulture);
            }
        }
        
        public static string PasswordRequiredPageMessageText {
            get {
                return ResourceManager.GetString("PasswordRequiredPageMessageText", resourceCulture);
            }
        }
        
        public static string PasswordRequiredPageTitle {
            get {
                return ResourceManager.GetString("PasswordRequiredPageTitle", resourceCulture);
            }
        }
        
        public static string PasswordToggleVisibilityCheckboxLabel {
            get {
                return ResourceManager.GetString("PasswordToggleVisibilityCheckboxLabel", resourceCulture);
            }
        }
        
        public static string PermissionExternalEditorEmailInputPlaceholder {
            get {
                return ResourceManager.GetString("PermissionExternalEditorEmailInputPlaceholder", resourceCulture);
            }
        }
        
        public static string PermissionExternalEditorExternalTabTitle {
            get {
                return ResourceManager.GetString("PermissionExternalEditorExternalTabTitle", resourceCulture);
            }
        }
        
        public static string PermissionExternalEditorInternalTabTitle {
            get {
                return ResourceManager.GetString("PermissionExternalEditorInternalTabTitle", resourceCulture);
            }
        }
        
        public static string PermissionExternalGroupCaption {
            get {
                return ResourceManager.GetString("PermissionExternalGroupCaption", resourceCulture);
            }
        }
        
        public static string PermissionInvitationStatusAcceptedLabel {
            get {
                return ResourceManager.GetString("PermissionInvitationStatusAcceptedLabel", resourceCulture);
            }
        }
        
        public static string PermissionInvitationStatusAcceptedListTitle {
            get {
                return ResourceManager.GetString("PermissionInvitationStatusAcceptedListTitle", resourceCulture);
            }
        }
        
        public static string PermissionInvitationStatusDeclinedLabel {
            get {
                return ResourceManager.GetString("PermissionInvitationStatusDeclinedLabel", resourceCulture);
            }
        }
        
        public static string PermissionInvitationStatusDeclinedListTitle {
            get {
                return ResourceManager.GetString("PermissionInvitationStatusDeclinedListTitle", resourceCulture);
            }
        }
        
        public static string PermissionInvitationStatusInvitedListTitle {
            get {
                return ResourceManager.GetString("PermissionInvitationStatusInvitedListTitle", resourceCulture);
            }
        }
        
        public static string PermissionInvitationStatusNoResponseLabel {
            get {
                return ResourceManager.GetString("PermissionInvitationStatusNoResponseLabel", resourceCulture);
            }
        }
        
        public static string PermissionInvitationStatusNoResponseListTitle {
            get {
                return ResourceManager.GetString("PermissionInvitationStatusNoResponseListTitle", resourceCulture);
            }
        }
        
        public static string PermissionInvitationStatusOrganizerLabel {
            get {
                return ResourceManager.GetString("PermissionInvitationStatusOrganizerLabel", resourceCulture);
            }
        }
        
        public static string PermissionInvitationStatusOrganizerListTitle {
            get {
                return ResourceManager.GetString("PermissionInvitationStatusOrganizerListTitle", resourceCulture);
            }
        }
        
        public static string PermissionInvitationStatusTentativeLabel {
            get {
                return ResourceManager.GetString("PermissionInvitationStatusTentativeLabel", resourceCulture);
            }
        }
        
        public static string PermissionInvitationStatusTentativeListTitle {
            get {
                return ResourceManager.GetString("PermissionInvitationStatusTentativeListTitle", resourceCulture);
            }
        }
        
        public static string PermissionInvitationStatusUninvitedLabel {
            get {
                return ResourceManager.GetString("PermissionInvitationStatusUninvitedLabel", resourceCulture);
            }
        }
        
        public static string PermissionLevelUnknown {
            get {
                return ResourceManager.GetString("PermissionLevelUnknown", resourceCulture);
            }
        }
        
        public static string PermissionOwnersWidgetByDeleteCaption {
            get {
                return ResourceManager.GetString("PermissionOwnersWidgetByDeleteCaption", resourceCulture);
            }
        }
        
        public static string PermissionOwnersWidgetByDuplicateCaption {
            get {
                return ResourceManager.GetString("PermissionOwnersWidgetByDuplicateCaption", resourceCulture);
            }
        }
        
        public static string PermissionOwnersWidgetByEditCaption {
            get {
                return ResourceManager.GetString("PermissionOwnersWidgetByEditCaption", resourceCulture);
            }
        }
        
        public static string PermissionOwnersWidgetByFullAccessCaption {
            get {
                return ResourceManager.GetString("PermissionOwnersWidgetByFullAccessCaption", resourceCulture);
            }
        }
        
        public static string PermissionOwnersWidgetByMoveCaption {
            get {
                return ResourceManager.GetString("PermissionOwnersWidgetByMoveCaption", resourceCulture);
            }
        }
        
        public static string PermissionOwnersWidgetByReadCaption {
            get {
                return ResourceManager.GetString("PermissionOwnersWidgetByReadCaption", resourceCulture);
            }
        }
        
        public static string PermissionSelectorTabGroups {
            get {
                return ResourceManager.GetString("PermissionSelectorTabGroups", resourceCulture);
            }
        }
        
        public static string PermissionSelectorTabResources {
            get {
                return ResourceManager.GetString("PermissionSelectorTabResources", resourceCulture);
            }
        }
        
        public static string PermissionSelectorTabUsers {
            get {
                return ResourceManager.GetString("PermissionSelectorTabUsers", resourceCulture);
            }
        }
        
        public static string PermissionsRemoveParticipantButtonText {
            get {
                return ResourceManager.GetString("PermissionsRemoveParticipantButtonText", resourceCulture);
            }
        }
        
        public static string PermissionStatusUnknown {
            get {
                return ResourceManager.GetString("PermissionStatusUnknown", resourceCulture);
            }
        }
        
        public static string PhoneCallDirectionIn {
            get {
                return ResourceManager.GetString("PhoneCallDirectionIn", resourceCulture);
            }
        }
        
        public static string PhoneCallDirectionOut {
            get {
                return ResourceManager.GetString("PhoneCallDirectionOut", resourceCulture);
            }
        }
        
        public static string PhoneCallFieldCaptionState {
            get {
                return ResourceManager.GetString("PhoneCallFieldCaptionState", resourceCulture);
            }
        }
        
        public static string PhoneCallOutgoingSubject {
            get {
                return ResourceManager.GetString("PhoneCallOutgoingSubject", resourceCulture);
            }
        }
        
        public static string PhoneCallStateAnswered {
            get {
                return ResourceManager.GetString("PhoneCallStateAnswered", resourceCulture);
            }
        }
        
        public static string PhoneCallStateCalledNumber {
            get {
                return ResourceManager.GetString("PhoneCallStateCalledNumber", resourceCulture);
            }
        }
        
        public static string PhoneCallStateCompleted {
            get {
                return ResourceManager.GetString("PhoneCallStateCompleted", resourceCulture);
            }
        }
        
        public static string PhoneCallStateMissed {
            get {
                return ResourceManager.GetString("PhoneCallStateMissed", resourceCulture);
            }
        }
        
        public static string PhoneCallStatePending {
            get {
                return ResourceManager.GetString("PhoneCallStatePending", resourceCulture);
            }
        }
        
        public static string PhoneCallStatusNotProceeded {
            get {
                return ResourceManager.GetString("PhoneCallStatusNotProceeded", resourceCulture);
            }
        }
        
        public static string PhoneCallStatusOpen {
            get {
                return ResourceManager.GetString("PhoneCallStatusOpen", resourceCulture);
            }
        }
        
        public static string PhoneCallStatusProceeded {
            get {
                return ResourceManager.GetString("PhoneCallStatusProceeded", resourceCulture);
            }
        }
        
        public static string PhoneCallUrgencyHigh {
            get {
                return ResourceManager.GetString("PhoneCallUrgencyHigh", resourceCulture);
            }
        }
        
        public static string PhoneCallUrgencyLow {
            get {
                return ResourceManager.GetString("PhoneCallUrgencyLow", resourceCulture);
            }
        }
        
        public static string PhoneCallUrgencyNormal {
            get {
                return ResourceManager.GetString("PhoneCallUrgencyNormal", resourceCulture);
            }
        }
        
        public static string PhoneCallUrgencyUrgent {
            get {
                return ResourceManager.GetString("PhoneCallUrgencyUrgent", resourceCulture);
            }
        }
        
        public static string PicassoSuggestedRecordsCurrentDocuments {
            get {
                return ResourceManager.GetString("PicassoSuggestedRecordsCurrentDocuments", resourceCulture);
            }
        }
        
        public static string PicassoSuggestedRecordsImportantAppointments {
            get {
                return ResourceManager.GetString("PicassoSuggestedRecordsImportantAppointments", resourceCulture);
            }
        }
        
        public static string PicassoSuggestedRecordsImportantContacts {
            get {
                return ResourceManager.GetString("PicassoSuggestedRecordsImportantContacts", resourceCulture);
            }
        }
        
        public static string PicassoSuggestedRecordsTips {
            get {
                return ResourceManager.GetString("PicassoSuggestedRecordsTips", resourceCulture);
            }
        }
        
        public static string PotentialOverridePreviousChanges {
            get {
                return ResourceManager.GetString("PotentialOverridePreviousChanges", resourceCulture);
            }
        }
        
        public static string PrivacyPolicyButtonCaption {
            get {
                return ResourceManager.GetString("PrivacyPolicyButtonCaption", resourceCulture);
            }
        }
        
        public static string ProductCatalogAddButtonLabel {
            get {
                return ResourceManager.GetString("ProductCatalogAddButtonLabel", resourceCulture);
            }
        }
        
        public static string ProductCatalogAllProducts {
            get {
                return ResourceManager.GetString("ProductCatalogAllProducts", resourceCulture);
            }
        }
        
        public static string ProductCatalogDescriptionLessLabel {
            get {
                return ResourceManager.GetString("ProductCatalogDescriptionLessLabel", resourceCulture);
            }
        }
        
        public static string ProductCatalogDescriptionMoreLabel {
            get {
                return ResourceManager.GetString("ProductCatalogDescriptionMoreLabel", resourceCulture);
            }
        }
        
        public static string ProductCatalogOpenCommandTitle {
            get {
                return ResourceManager.GetString("ProductCatalogOpenCommandTitle", resourceCulture);
            }
        }
        
        public static string ProductCatalogProductAlreadyContainedInMoreThanOnePositionHintMessage {
            get {
                return ResourceManager.GetString("ProductCatalogProductAlreadyContainedInMoreThanOnePositionHintMessage", resourceCulture);
            }
        }
        
        public static string ProductCatalogProductAlreadyContainedInOnePositionHintMessage {
            get {
                return ResourceManager.GetString("ProductCatalogProductAlreadyContainedInOnePositionHintMessage", resourceCulture);
            }
        }
        
        public static string ProductCatalogProductNumberLabel {
            get {
                return ResourceManager.GetString("ProductCatalogProductNumberLabel", resourceCulture);
            }
        }
        
        public static string ProductCatalogViewSelectionDialogCaption {
            get {
                return ResourceManager.GetString("ProductCatalogViewSelectionDialogCaption", resourceCulture);
            }
        }
        
        public static string ProjectStatusGreenDisplayValue {
            get {
                return ResourceManager.GetString("ProjectStatusGreenDisplayValue", resourceCulture);
            }
        }
        
        public static string ProjectStatusRedDisplayValue {
            get {
                return ResourceManager.GetString("ProjectStatusRedDisplayValue", resourceCulture);
            }
        }
        
        public static string ProjectStatusYellowDisplayValue {
            get {
                return ResourceManager.GetString("ProjectStatusYellowDisplayValue", resourceCulture);
            }
        }
        
        public static string ProximitySearchActiveButtonText {
            get {
                return ResourceManager.GetString("ProximitySearchActiveButtonText", resourceCulture);
            }
        }
        
        public static string ProximitySearchAddressCaption {
            get {
                return ResourceManager.GetString("ProximitySearchAddressCaption", resourceCulture);
            }
        }
        
        public static string ProximitySearchAddressNotFoundMessageText {
            get {
                return ResourceManager.GetString("ProximitySearchAddressNotFoundMessageText", resourceCulture);
            }
        }
        
        public static string ProximitySearchButtonText {
            get {
                return ResourceManager.GetString("ProximitySearchButtonText", resourceCulture);
            }
        }
        
        public static string ProximitySearchCaption {
            get {
                return ResourceManager.GetString("ProximitySearchCaption", resourceCulture);
            }
        }
        
        public static string ProximitySearchCountryCaption {
            get {
                return ResourceManager.GetString("ProximitySearchCountryCaption", resourceCulture);
            }
        }
        
        public static string ProximitySearchLocationInaccurateWarning {
            get {
                return ResourceManager.GetString("ProximitySearchLocationInaccurateWarning", resourceCulture);
            }
        }
        
        public static string ProximitySearchSetStartingPointButtonText {
            get {
                return ResourceManager.GetString("ProximitySearchSetStartingPointButtonText", resourceCulture);
            }
        }
        
        public static string PushNotificationConsentDialogAllowButtonLabel {
            get {
                return ResourceManager.GetString("PushNotificationConsentDialogAllowButtonLabel", resourceCulture);
            }
        }
        
        public static string PushNotificationConsentDialogLaterButtonLabel {
            get {
                return ResourceManager.GetString("PushNotificationConsentDialogLaterButtonLabel", resourceCulture);
            }
        }
        
        public static string PushNotificationConsentDialogText {
            get {
                return ResourceManager.GetString("PushNotificationConsentDialogText", resourceCulture);
            }
        }
        
        public static string PushNotificationConsentDialogTitle {
            get {
                return ResourceManager.GetString("PushNotificationConsentDialogTitle", resourceCulture);
            }
        }
        
        public static string PushNotificationDefaultChannelName {
            get {
                return ResourceManager.GetString("PushNotificationDefaultChannelName", resourceCulture);
            }
        }
        
        public static string PushNotificationSettingsEnableCaption {
            get {
                return ResourceManager.GetString("PushNotificationSettingsEnableCaption", resourceCulture);
            }
        }
        
        public static string PushNotificationSettingsTitle {
            get {
                return ResourceManager.GetString("PushNotificationSettingsTitle", resourceCulture);
            }
        }
        
        public static string RadialMenuAppointment {
            get {
                return ResourceManager.GetString("RadialMenuAppointment", resourceCulture);
            }
        }
        
        public static string RadialMenuDocumentEdit {
            get {
                return ResourceManager.GetString("RadialMenuDocumentEdit", resourceCulture);
            }
        }
        
        public static string RadialMenuDocumentView {
            get {
                return ResourceManager.GetString("RadialMenuDocumentView", resourceCulture);
            }
        }
        
        public static string RadialMenuEdit {
            get {
                return ResourceManager.GetString("RadialMenuEdit", resourceCulture);
            }
        }
        
        public static string RadialMenuFollowupAppointment {
            get {
                return ResourceManager.GetString("RadialMenuFollowupAppointment", resourceCulture);
            }
        }
        
        public static string RadialMenuLinkPhoneCall {
            get {
                return ResourceManager.GetString("RadialMenuLinkPhoneCall", resourceCulture);
            }
        }
        
        public static string RadialMenuMail {
            get {
                return ResourceManager.GetString("RadialMenuMail", resourceCulture);
            }
        }
        
        public static string RadialMenuMemo {
            get {
                return ResourceManager.GetString("RadialMenuMemo", resourceCulture);
            }
        }
        
        public static string RadialMenuOpportunity {
            get {
                return ResourceManager.GetString("RadialMenuOpportunity", resourceCulture);
            }
        }
        
        public static string RadialMenuPhoneCall {
            get {
                return ResourceManager.GetString("RadialMenuPhoneCall", resourceCulture);
            }
        }
        
        public static string RadialMenuSurvey {
            get {
                return ResourceManager.GetString("RadialMenuSurvey", resourceCulture);
            }
        }
        
        public static string RadialMenuTeamCalendar {
            get {
                return ResourceManager.GetString("RadialMenuTeamCalendar", resourceCulture);
            }
        }
        
        public static string RadialMenuTimeRecord {
            get {
                return ResourceManager.GetString("RadialMenuTimeRecord", resourceCulture);
            }
        }
        
        public static string RadialMenuTodo {
            get {
                return ResourceManager.GetString("RadialMenuTodo", resourceCulture);
            }
        }
        
        public static string RadialMenuToggleOffline {
            get {
                return ResourceManager.GetString("RadialMenuToggleOffline", resourceCulture);
            }
        }
        
        public static string ReceiptPositionListCaption {
            get {
                return ResourceManager.GetString("ReceiptPositionListCaption", resourceCulture);
            }
        }
        
        public static string ReceiptStatusClosed {
            get {
                return ResourceManager.GetString("ReceiptStatusClosed", resourceCulture);
            }
        }
        
        public static string ReceiptStatusOpen {
            get {
                return ResourceManager.GetString("ReceiptStatusOpen", resourceCulture);
            }
        }
        
        public static string RecordEditingLinkChangeNotSupportedOfflineErrorMessage {
            get {
                return ResourceManager.GetString("RecordEditingLinkChangeNotSupportedOfflineErrorMessage", resourceCulture);
            }
        }
        
        public static string RecordEditingRevertOfflineUnsupportedFieldChangeMessage {
            get {
                return ResourceManager.GetString("RecordEditingRevertOfflineUnsupportedFieldChangeMessage", resourceCulture);
            }
        }
        
        public static string RecordEditingSaveRecordWithUnsupportedOfflineChangeErrorMessage {
            get {
                return ResourceManager.GetString("RecordEditingSaveRecordWithUnsupportedOfflineChangeErrorMessage", resourceCulture);
            }
        }
        
        public static string RecordTypeSelectorHeader {
            get {
                return ResourceManager.GetString("RecordTypeSelectorHeader", resourceCulture);
            }
        }
        
        public static string RecurrenceAnyDay {
            get {
                return ResourceManager.GetString("RecurrenceAnyDay", resourceCulture);
            }
        }
        
        public static string RecurrenceDeleteConfirmDialogDeleteAllButton {
            get {
                return ResourceManager.GetString("RecurrenceDeleteConfirmDialogDeleteAllButton", resourceCulture);
            }
        }
        
        public static string RecurrenceDeleteConfirmDialogDeleteSingleButton {
            get {
                return ResourceManager.GetString("RecurrenceDeleteConfirmDialogDeleteSingleButton", resourceCulture);
            }
        }
        
        public static string RecurrenceDeleteConfirmDialogText {
            get {
                return ResourceManager.GetString("RecurrenceDeleteConfirmDialogText", resourceCulture);
            }
        }
        
        public static string RecurrenceDeleteConfirmDialogTitle {
            get {
                return ResourceManager.GetString("RecurrenceDeleteConfirmDialogTitle", resourceCulture);
            }
        }
        
        public static string RecurrenceDistanceDisplayName {
            get {
                return ResourceManager.GetString("RecurrenceDistanceDisplayName", resourceCulture);
            }
        }
        
        public static string RecurrenceEndByDate {
            get {
                return ResourceManager.GetString("RecurrenceEndByDate", resourceCulture);
            }
        }
        
        public static string RecurrenceEndByNumberOfAppointments {
            get {
                return ResourceManager.GetString("RecurrenceEndByNumberOfAppointments", resourceCulture);
            }
        }
        
        public static string RecurrenceEndDisplayName {
            get {
                return ResourceManager.GetString("RecurrenceEndDisplayName", resourceCulture);
            }
        }
        
        public static string RecurrenceEveryMonth {
            get {
                return ResourceManager.GetString("RecurrenceEveryMonth", resourceCulture);
            }
        }
        
        public static string RecurrenceEverySecondMonth {
            get {
                return ResourceManager.GetString("RecurrenceEverySecondMonth", resourceCulture);
            }
        }
        
        public static string RecurrenceEverySecondWeek {
            get {
                return ResourceManager.GetString("RecurrenceEverySecondWeek", resourceCulture);
            }
        }
        
        public static string RecurrenceEveryThirdMonth {
            get {
                return ResourceManager.GetString("RecurrenceEveryThirdMonth", resourceCulture);
            }
        }
        
        public static string RecurrenceEveryThirdWeek {
            get {
                return ResourceManager.GetString("RecurrenceEveryThirdWeek", resourceCulture);
            }
        }
        
        public static string RecurrenceEveryWeek {
            get {
                return ResourceManager.GetString("RecurrenceEveryWeek", resourceCulture);
            }
        }
        
        public static string RecurrenceFirstWeek {
            get {
                return ResourceManager.GetString("RecurrenceFirstWeek", resourceCulture);
            }
        }
        
        public static string RecurrenceFourthWeek {
            get {
                return ResourceManager.GetString("RecurrenceFourthWeek", resourceCulture);
            }
        }
        
        public static string RecurrenceLastWeek {
            get {
                return ResourceManager.GetString("RecurrenceLastWeek", resourceCulture);
            }
        }
        
        public static string RecurrenceMondayToFriday {
            get {
                return ResourceManager.GetString("RecurrenceMondayToFriday", resourceCulture);
            }
        }
        
        public static string RecurrenceMonthlyAt {
            get {
                return ResourceManager.GetString("RecurrenceMonthlyAt", resourceCulture);
            }
        }
        
        public static string RecurrenceMonthlyEvery {
            get {
                return ResourceManager.GetString("RecurrenceMonthlyEvery", resourceCulture);
            }
        }
        
        public static string RecurrenceOnTheWeekDay {
            get {
                return ResourceManager.GetString("RecurrenceOnTheWeekDay", resourceCulture);
            }
        }
        
        public static string RecurrenceOtherFrequency {
            get {
                return ResourceManager.GetString("RecurrenceOtherFrequency", resourceCulture);
            }
        }
        
        public static string RecurrenceRemoveEventConfirmationDialogText {
            get {
                return ResourceManager.GetString("RecurrenceRemoveEventConfirmationDialogText", resourceCulture);
            }
        }
        
        public static string RecurrenceSaveWithExternalPermissionsNotSupportedErrorMessage {
            get {
                return ResourceManager.GetString("RecurrenceSaveWithExternalPermissionsNotSupportedErrorMessage", resourceCulture);
            }
        }
        
        public static string RecurrenceSchemaDaily {
            get {
                return ResourceManager.GetString("RecurrenceSchemaDaily", resourceCulture);
            }
        }
        
        public static string RecurrenceSchemaDisplayName {
            get {
                return ResourceManager.GetString("RecurrenceSchemaDisplayName", resourceCulture);
            }
        }
        
        public static string RecurrenceSchemaMonthly {
            get {
                return ResourceManager.GetString("RecurrenceSchemaMonthly", resourceCulture);
            }
        }
        
        public static string RecurrenceSchemaNoRecurrence {
            get {
                return ResourceManager.GetString("RecurrenceSchemaNoRecurrence", resourceCulture);
            }
        }
        
        public static string RecurrenceSchemaWeekly {
            get {
                return ResourceManager.GetString("RecurrenceSchemaWeekly", resourceCulture);
            }
        }
        
        public static string RecurrenceSchemaWithStartAndEnd {
            get {
                return ResourceManager.GetString("RecurrenceSchemaWithStartAndEnd", resourceCulture);
            }
        }
        
        public static string RecurrenceSchemaWithStartAndRepetitions {
            get {
                return ResourceManager.GetString("RecurrenceSchemaWithStartAndRepetitions", resourceCulture);
            }
        }
        
        public static string RecurrenceSchemaYearly {
            get {
                return ResourceManager.GetString("RecurrenceSchemaYearly", resourceCulture);
            }
        }
        
        public static string RecurrenceSecondWeek {
            get {
                return ResourceManager.GetString("RecurrenceSecondWeek", resourceCulture);
            }
        }
        
        public static string RecurrenceThirdWeek {
            get {
                return ResourceManager.GetString("RecurrenceThirdWeek", resourceCulture);
            }
        }
        
        public static string RecurrenceUpdateConfirmChangePatternDialogText {
            get {
                return ResourceManager.GetString("RecurrenceUpdateConfirmChangePatternDialogText", resourceCulture);
            }
        }
        
        public static string RecurrenceUpdateConfirmChangeRangeDialogText {
            get {
                return ResourceManager.GetString("RecurrenceUpdateConfirmChangeRangeDialogText", resourceCulture);
            }
        }
        
        public static string RecurrenceUpdateConfirmDialogText {
            get {
                return ResourceManager.GetString("RecurrenceUpdateConfirmDialogText", resourceCulture);
            }
        }
        
        public static string RecurrenceUpdateConfirmDialogTitle {
            get {
                return ResourceManager.GetString("RecurrenceUpdateConfirmDialogTitle", resourceCulture);
            }
        }
        
        public static string RecurrenceUpdateConfirmDialogUpdateAllButton {
            get {
                return ResourceManager.GetString("RecurrenceUpdateConfirmDialogUpdateAllButton", resourceCulture);
            }
        }
        
        public static string RecurrenceUpdateConfirmDialogUpdateSingleButton {
            get {
                return ResourceManager.GetString("RecurrenceUpdateConfirmDialogUpdateSingleButton", resourceCulture);
            }
        }
        
        public static string RecurrenceWeekDay {
            get {
                return ResourceManager.GetString("RecurrenceWeekDay", resourceCulture);
            }
        }
        
        public static string RecurrenceWeekendDay {
            get {
                return ResourceManager.GetString("RecurrenceWeekendDay", resourceCulture);
            }
        }
        
        public static string RedirectionFromServerNotificationPopupCaption {
            get {
                return ResourceManager.GetString("RedirectionFromServerNotificationPopupCaption", resourceCulture);
            }
        }
        
        public static string RegistrationChangeStateCommandCaption {
            get {
                return ResourceManager.GetString("RegistrationChangeStateCommandCaption", resourceCulture);
            }
        }
        
        public static string RemoveOrganizationAssignmentRequestText {
            get {
                return ResourceManager.GetString("RemoveOrganizationAssignmentRequestText", resourceCulture);
            }
        }
        
        public static string ReportGeneratingDialogTitle {
            get {
                return ResourceManager.GetString("ReportGeneratingDialogTitle", resourceCulture);
            }
        }
        
        public static string ReportViewerCaption {
            get {
                return ResourceManager.GetString("ReportViewerCaption", resourceCulture);
            }
        }
        
        public static string RequestPermissionFromSettingsDescription {
            get {
                return ResourceManager.GetString("RequestPermissionFromSettingsDescription", resourceCulture);
            }
        }
        
        public static string ScriptFieldEmptyCaption {
            get {
                return ResourceManager.GetString("ScriptFieldEmptyCaption", resourceCulture);
            }
        }
        
        public static string ScriptFieldEmptyValue {
            get {
                return ResourceManager.GetString("ScriptFieldEmptyValue", resourceCulture);
            }
        }
        
        public static string SearchFormTitle {
            get {
                return ResourceManager.GetString("SearchFormTitle", resourceCulture);
            }
        }
        
        public static string SearchInLocationPlaceholder {
            get {
                return ResourceManager.GetString("SearchInLocationPlaceholder", resourceCulture);
            }
        }
        
        public static string SearchListShowAllButtonLabel {
            get {
                return ResourceManager.GetString("SearchListShowAllButtonLabel", resourceCulture);
            }
        }
        
        public static string SearchNoResults {
            get {
                return ResourceManager.GetString("SearchNoResults", resourceCulture);
            }
        }
        
        public static string SearchNoResultsForTerm {
            get {
                return ResourceManager.GetString("SearchNoResultsForTerm", resourceCulture);
            }
        }
        
        public static string SearchPlaceholder {
            get {
                return ResourceManager.GetString("SearchPlaceholder", resourceCulture);
            }
        }
        
        public static string SearchPlaceholderSmartTags {
            get {
                return ResourceManager.GetString("SearchPlaceholderSmartTags", resourceCulture);
            }
        }
        
        public static string SecurityConfigurationBackButton {
            get {
                return ResourceManager.GetString("SecurityConfigurationBackButton", resourceCulture);
            }
        }
        
        public static string SecurityConfigurationBiometricsRequestText {
            get {
                return ResourceManager.GetString("SecurityConfigurationBiometricsRequestText", resourceCulture);
            }
        }
        
        public static string SecurityConfigurationBiometricsTitle {
            get {
                return ResourceManager.GetString("SecurityConfigurationBiometricsTitle", resourceCulture);
            }
        }
        
        public static string SecurityConfigurationPinMismatchError {
            get {
                return ResourceManager.GetString("SecurityConfigurationPinMismatchError", resourceCulture);
            }
        }
        
        public static string SecurityConfigurationPinTitleConfirm {
            get {
                return ResourceManager.GetString("SecurityConfigurationPinTitleConfirm", resourceCulture);
            }
        }
        
        public static string SecurityConfigurationPinTitleEnter {
            get {
                return ResourceManager.GetString("SecurityConfigurationPinTitleEnter", resourceCulture);
            }
        }
        
        public static string SecurityConfigurationServerPasswordContinueButton {
            get {
                return ResourceManager.GetString("SecurityConfigurationServerPasswordContinueButton", resourceCulture);
            }
        }
        
        public static string SecurityConfigurationServerPasswordTitle {
            get {
                return ResourceManager.GetString("SecurityConfigurationServerPasswordTitle", resourceCulture);
            }
        }
        
        public static string SecurityConfigurationServerPasswordWrongError {
            get {
                return ResourceManager.GetString("SecurityConfigurationServerPasswordWrongError", resourceCulture);
            }
        }
        
        public static string SecurityTypeNeedsReconfigurationText {
            get {
                return ResourceManager.GetString("SecurityTypeNeedsReconfigurationText", resourceCulture);
            }
        }
        
        public static string SecurityTypeNoLongerAvailableText {
            get {
                return ResourceManager.GetString("SecurityTypeNoLongerAvailableText", resourceCulture);
            }
        }
        
        public static string SecurityTypeNoLongerAvailableTitle {
            get {
                return ResourceManager.GetString("SecurityTypeNoLongerAvailableTitle", resourceCulture);
            }
        }
        
        public static string SecurityVerificationBiometricsRequestText {
            get {
                return ResourceManager.GetString("SecurityVerificationBiometricsRequestText", resourceCulture);
            }
        }
        
        public static string SecurityVerificationBiometricsStartButton {
            get {
                return ResourceManager.GetString("SecurityVerificationBiometricsStartButton", resourceCulture);
            }
        }
        
        public static string SecurityVerificationBiometricsTitle {
            get {
                return ResourceManager.GetString("SecurityVerificationBiometricsTitle", resourceCulture);
            }
        }
        
        public static string SecurityVerificationPinBlocked1Minute {
            get {
                return ResourceManager.GetString("SecurityVerificationPinBlocked1Minute", resourceCulture);
            }
        }
        
        public static string SecurityVerificationPinBlocked1Minute1Second {
            get {
                return ResourceManager.GetString("SecurityVerificationPinBlocked1Minute1Second", resourceCulture);
            }
        }
        
        public static string SecurityVerificationPinBlocked1MinuteXSecond {
            get {
                return ResourceManager.GetString("SecurityVerificationPinBlocked1MinuteXSecond", resourceCulture);
            }
        }
        
        public static string SecurityVerificationPinBlocked1Second {
            get {
                return ResourceManager.GetString("SecurityVerificationPinBlocked1Second", resourceCulture);
            }
        }
        
        public static string SecurityVerificationPinBlockedXMinute {
            get {
                return ResourceManager.GetString("SecurityVerificationPinBlockedXMinute", resourceCulture);
            }
        }
        
        public static string SecurityVerificationPinBlockedXMinute1Second {
            get {
                return ResourceManager.GetString("SecurityVerificationPinBlockedXMinute1Second", resourceCulture);
            }
        }
    }
}
