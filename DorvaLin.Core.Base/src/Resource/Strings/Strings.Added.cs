/*
 * Exposes one static, read-only string property per resource key. Each getter asks ResourceManager
 * for the entry of the same name in resourceCulture, every time it is read. Nothing is cached
 * here, so the language of the returned text follows whatever resourceCulture holds at the moment
 * of the read. Each key literal repeats its property name character for character; changing a key
 * means changing the literal and the Strings.resx entry together. The class is partial, so these
 * members merge into the one Strings class at compile time.
 */
namespace DorvaLin.Core.Base.Resource.Strings {
    /// <summary>
    ///   The strings that callers read and the generated pieces lacked; their texts are in Strings.resx.
    /// </summary>
    public partial class Strings {

        /// <summary>
        /// Looked up again on every read; this getter keeps no copy of the text.
        /// </summary>
        public static string AutologinOnServerDisabledDialogMessage {
            get {
                return ResourceManager.GetString("AutologinOnServerDisabledDialogMessage", resourceCulture);
            }
        }

        /// <summary>
        /// The key literal and the resx entry name must stay identical for this lookup to find its
        /// text.
        /// </summary>
        public static string BarcodeScannerNoCameraPermissionMessage {
            get {
                return ResourceManager.GetString("BarcodeScannerNoCameraPermissionMessage", resourceCulture);
            }
        }

        /// <summary>
        /// The language returned follows resourceCulture at the moment of reading, not at class
        /// load.
        /// </summary>
        public static string BarcodeScannerScanningInSplitModeNotSupportedMessage {
            get {
                return ResourceManager.GetString("BarcodeScannerScanningInSplitModeNotSupportedMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Renaming this property alone leaves the lookup key untouched, so the text is still
        /// found.
        /// </summary>
        public static string CancelButtonCaption {
            get {
                return ResourceManager.GetString("CancelButtonCaption", resourceCulture);
            }
        }

        /// <summary>
        /// First of the Cockpit keys; each one resolves on its own, so one entry never affects
        /// another.
        /// </summary>
        public static string CockpitAppointmentLinkedContactSectionCaption {
            get {
                return ResourceManager.GetString("CockpitAppointmentLinkedContactSectionCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as its neighbours; only the key literal differs.
        /// </summary>
        public static string CockpitAppointmentSectionCaption {
            get {
                return ResourceManager.GetString("CockpitAppointmentSectionCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Static and read-only, so callers need no Strings instance to read it.
        /// </summary>
        public static string CockpitDataForTheSectionIsNotSaved {
            get {
                return ResourceManager.GetString("CockpitDataForTheSectionIsNotSaved", resourceCulture);
            }
        }

        /// <summary>
        /// Uses the same resourceCulture field as every getter in this class.
        /// </summary>
        public static string CockpitHolidaySectionCaption {
            get {
                return ResourceManager.GetString("CockpitHolidaySectionCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Changing only the literal, without the resx entry, makes this lookup miss.
        /// </summary>
        public static string CockpitJobSectionCaption {
            get {
                return ResourceManager.GetString("CockpitJobSectionCaption", resourceCulture);
            }
        }

        /// <summary>
        /// No setter: the text can change only through the resource entry or the culture.
        /// </summary>
        public static string CockpitPhoneCallSectionCaption {
            get {
                return ResourceManager.GetString("CockpitPhoneCallSectionCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Each access costs one ResourceManager lookup by this key.
        /// </summary>
        public static string CockpitTheSectionIsEmpty {
            get {
                return ResourceManager.GetString("CockpitTheSectionIsEmpty", resourceCulture);
            }
        }

        /// <summary>
        /// Last of the Cockpit keys; like the others it is fetched anew on each read.
        /// </summary>
        public static string CockpitTodoSectionCaption {
            get {
                return ResourceManager.GetString("CockpitTodoSectionCaption", resourceCulture);
            }
        }

        /// <summary>
        /// The key is a plain literal, not derived from the property name with nameof.
        /// </summary>
        public static string CombinedListViewNotSupportedErrorMessage {
            get {
                return ResourceManager.GetString("CombinedListViewNotSupportedErrorMessage", resourceCulture);
            }
        }

        /// <summary>
        /// First of the ConflictOnSave keys; nothing is formatted here, so any placeholders stay
        /// for the caller.
        /// </summary>
        public static string ConflictOnSaveFormattedContentMessage {
            get {
                return ResourceManager.GetString("ConflictOnSaveFormattedContentMessage", resourceCulture);
            }
        }

        /// <summary>
        /// The returned string comes straight from GetString, unchanged by this getter.
        /// </summary>
        public static string ConflictOnSaveItemChangedMessage {
            get {
                return ResourceManager.GetString("ConflictOnSaveItemChangedMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Shares its prefix with the entries around it, but each key is looked up separately.
        /// </summary>
        public static string ConflictOnSaveItemChangedWithOverwriteMessage {
            get {
                return ResourceManager.GetString("ConflictOnSaveItemChangedWithOverwriteMessage", resourceCulture);
            }
        }

        /// <summary>
        /// No fallback text is supplied here if the entry has none.
        /// </summary>
        public static string ConflictOnSaveItemChangedWithReloadMessage {
            get {
                return ResourceManager.GetString("ConflictOnSaveItemChangedWithReloadMessage", resourceCulture);
            }
        }

        /// <summary>
        /// A new culture in resourceCulture shows up on the next read of this property.
        /// </summary>
        public static string ConflictOnSaveItemDeletedMessage {
            get {
                return ResourceManager.GetString("ConflictOnSaveItemDeletedMessage", resourceCulture);
            }
        }

        /// <summary>
        /// The literal is passed as written; keep it in step with the resx name.
        /// </summary>
        public static string ConflictingAppointmentsListCaption {
            get {
                return ResourceManager.GetString("ConflictingAppointmentsListCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Single-call getter; the lookup result is returned directly.
        /// </summary>
        public static string ConnectButtonLabel {
            get {
                return ResourceManager.GetString("ConnectButtonLabel", resourceCulture);
            }
        }

        /// <summary>
        /// First of the ContactImport keys; each label below is its own separate lookup.
        /// </summary>
        public static string ContactImportAddressLabel {
            get {
                return ResourceManager.GetString("ContactImportAddressLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Read fresh each time, so a culture switch takes effect without restarting.
        /// </summary>
        public static string ContactImportAllContacts {
            get {
                return ResourceManager.GetString("ContactImportAllContacts", resourceCulture);
            }
        }

        /// <summary>
        /// Key and property name match exactly, which keeps searches for either one in step.
        /// </summary>
        public static string ContactImportAllContactsGroupName {
            get {
                return ResourceManager.GetString("ContactImportAllContactsGroupName", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern; only the key literal distinguishes it.
        /// </summary>
        public static string ContactImportAssistantLabel {
            get {
                return ResourceManager.GetString("ContactImportAssistantLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Static member, reachable as Strings.ContactImportCompanyLabel without an instance.
        /// </summary>
        public static string ContactImportCompanyLabel {
            get {
                return ResourceManager.GetString("ContactImportCompanyLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Uses resourceCulture, shared by every getter in this class.
        /// </summary>
        public static string ContactImportCompanySymbolLabel {
            get {
                return ResourceManager.GetString("ContactImportCompanySymbolLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Editing the literal alone breaks the link to its resx entry.
        /// </summary>
        public static string ContactImportDepartmentLabel {
            get {
                return ResourceManager.GetString("ContactImportDepartmentLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Nothing is formatted here; the caller fills any placeholders the text has.
        /// </summary>
        public static string ContactImportDuplicatesIgnoredMultipleItemsMessage {
            get {
                return ResourceManager.GetString("ContactImportDuplicatesIgnoredMultipleItemsMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched independently of the multiple-items entry just above.
        /// </summary>
        public static string ContactImportDuplicatesIgnoredOneItemMessage {
            get {
                return ResourceManager.GetString("ContactImportDuplicatesIgnoredOneItemMessage", resourceCulture);
            }
        }

        /// <summary>
        /// No caching: each read performs its own GetString call.
        /// </summary>
        public static string ContactImportEmailLabel {
            get {
                return ResourceManager.GetString("ContactImportEmailLabel", resourceCulture);
            }
        }

        /// <summary>
        /// The text returned is exactly what the resource entry holds for the culture.
        /// </summary>
        public static string ContactImportFailedMessage {
            get {
                return ResourceManager.GetString("ContactImportFailedMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Renaming the property keeps this lookup working, since the key is a literal.
        /// </summary>
        public static string ContactImportFaxLabel {
            get {
                return ResourceManager.GetString("ContactImportFaxLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the labels around it.
        /// </summary>
        public static string ContactImportHomeLabel {
            get {
                return ResourceManager.GetString("ContactImportHomeLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Read-only; there is no way to assign a text through this property.
        /// </summary>
        public static string ContactImportIgnoreDuplicatesOptionLabel {
            get {
                return ResourceManager.GetString("ContactImportIgnoreDuplicatesOptionLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Language follows resourceCulture as it is when read.
        /// </summary>
        public static string ContactImportImportantDateLabel {
            get {
                return ResourceManager.GetString("ContactImportImportantDateLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Nothing is formatted here; any placeholder is left to the caller.
        /// </summary>
        public static string ContactImportImportedOnLabel {
            get {
                return ResourceManager.GetString("ContactImportImportedOnLabel", resourceCulture);
            }
        }

        /// <summary>
        /// One ResourceManager lookup per access under this exact key.
        /// </summary>
        public static string ContactImportInitialsLabel {
            get {
                return ResourceManager.GetString("ContactImportInitialsLabel", resourceCulture);
            }
        }

        /// <summary>
        /// The literal must stay identical to the resx entry name.
        /// </summary>
        public static string ContactImportInstantMessagingLabel {
            get {
                return ResourceManager.GetString("ContactImportInstantMessagingLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Resolved on its own, independent of the other ContactImport keys.
        /// </summary>
        public static string ContactImportJobInfoLabel {
            get {
                return ResourceManager.GetString("ContactImportJobInfoLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup as its neighbours; only the key differs.
        /// </summary>
        public static string ContactImportMaidenNameLabel {
            get {
                return ResourceManager.GetString("ContactImportMaidenNameLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched anew on each read, never stored in this class.
        /// </summary>
        public static string ContactImportMobileLabel {
            get {
                return ResourceManager.GetString("ContactImportMobileLabel", resourceCulture);
            }
        }

        /// <summary>
        /// No formatting is done here; the returned text is handed on as stored.
        /// </summary>
        public static string ContactImportMultipleFailedMessage {
            get {
                return ResourceManager.GetString("ContactImportMultipleFailedMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Static getter, so all callers share the same lookup path.
        /// </summary>
        public static string ContactImportNameSuffixLabel {
            get {
                return ResourceManager.GetString("ContactImportNameSuffixLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Key literal is passed as written to GetString.
        /// </summary>
        public static string ContactImportNickNameLabel {
            get {
                return ResourceManager.GetString("ContactImportNickNameLabel", resourceCulture);
            }
        }

        /// <summary>
        /// A culture change is visible on the next read of this property.
        /// </summary>
        public static string ContactImportNoContactsSelectedErrorMessage {
            get {
                return ResourceManager.GetString("ContactImportNoContactsSelectedErrorMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Each read costs one lookup; callers reading it often repeat that cost.
        /// </summary>
        public static string ContactImportNoWifiConnectionWarning {
            get {
                return ResourceManager.GetString("ContactImportNoWifiConnectionWarning", resourceCulture);
            }
        }

        /// <summary>
        /// Nothing joins the notification lines here; each is its own lookup.
        /// </summary>
        public static string ContactImportNotificationFirstLine {
            get {
                return ResourceManager.GetString("ContactImportNotificationFirstLine", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the contact group variant that follows.
        /// </summary>
        public static string ContactImportNotificationSecondLineForAllContacts {
            get {
                return ResourceManager.GetString("ContactImportNotificationSecondLineForAllContacts", resourceCulture);
            }
        }

        /// <summary>
        /// Looked up independently of the all-contacts variant above.
        /// </summary>
        public static string ContactImportNotificationSecondLineForContactGroup {
            get {
                return ResourceManager.GetString("ContactImportNotificationSecondLineForContactGroup", resourceCulture);
            }
        }

        /// <summary>
        /// Nothing is formatted here; any count goes in at the caller.
        /// </summary>
        public static string ContactImportNumberOfSelectedContactsLabel {
            get {
                return ResourceManager.GetString("ContactImportNumberOfSelectedContactsLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern: a single GetString call with this literal.
        /// </summary>
        public static string ContactImportOfficeLocationLabel {
            get {
                return ResourceManager.GetString("ContactImportOfficeLocationLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched separately from the multiple-failed entry above.
        /// </summary>
        public static string ContactImportOneFailedMessage {
            get {
                return ResourceManager.GetString("ContactImportOneFailedMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Read-only static property backed only by the resource entry.
        /// </summary>
        public static string ContactImportOtherLabel {
            get {
                return ResourceManager.GetString("ContactImportOtherLabel", resourceCulture);
            }
        }

        /// <summary>
        /// The key literal must match the resx name exactly.
        /// </summary>
        public static string ContactImportPhoneNumberLabel {
            get {
                return ResourceManager.GetString("ContactImportPhoneNumberLabel", resourceCulture);
            }
        }

        /// <summary>
        /// First of the phonetic name labels; each one is looked up on its own.
        /// </summary>
        public static string ContactImportPhoneticCompanyNameLabel {
            get {
                return ResourceManager.GetString("ContactImportPhoneticCompanyNameLabel", resourceCulture);
            }
        }

        /// <summary>
        /// The literal is passed as written; keep it identical to the resx entry name.
        /// </summary>
        public static string ContactImportPhoneticFamiliyNameLabel {
            get {
                return ResourceManager.GetString("ContactImportPhoneticFamiliyNameLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern as the other phonetic labels.
        /// </summary>
        public static string ContactImportPhoneticFirstNameLabel {
            get {
                return ResourceManager.GetString("ContactImportPhoneticFirstNameLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Last phonetic label; fetched anew on every access.
        /// </summary>
        public static string ContactImportPhoneticMiddleNameLabel {
            get {
                return ResourceManager.GetString("ContactImportPhoneticMiddleNameLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Returns the entry for resourceCulture at the time of the call.
        /// </summary>
        public static string ContactImportSelectContactsButtonLabel {
            get {
                return ResourceManager.GetString("ContactImportSelectContactsButtonLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Renaming the property alone does not touch its key.
        /// </summary>
        public static string ContactImportShortNameLabel {
            get {
                return ResourceManager.GetString("ContactImportShortNameLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Single lookup per read with this exact literal.
        /// </summary>
        public static string ContactImportSipAddressLabel {
            get {
                return ResourceManager.GetString("ContactImportSipAddressLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Nothing is formatted here; the text is returned exactly as stored.
        /// </summary>
        public static string ContactImportSuccessMessage {
            get {
                return ResourceManager.GetString("ContactImportSuccessMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the one-item entry below; the caller picks between them.
        /// </summary>
        public static string ContactImportSuccessMultipleItemsMessage {
            get {
                return ResourceManager.GetString("ContactImportSuccessMultipleItemsMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Looked up on its own, independent of the multiple-items entry.
        /// </summary>
        public static string ContactImportSuccessOneItemMessage {
            get {
                return ResourceManager.GetString("ContactImportSuccessOneItemMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern; only the key literal differs.
        /// </summary>
        public static string ContactImportTaskLabel {
            get {
                return ResourceManager.GetString("ContactImportTaskLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the plain task label just above.
        /// </summary>
        public static string ContactImportTaskWithDuplicateCheckLabel {
            get {
                return ResourceManager.GetString("ContactImportTaskWithDuplicateCheckLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Read fresh each time; no value is kept between reads.
        /// </summary>
        public static string ContactImportUploadContactImagesOptionLabel {
            get {
                return ResourceManager.GetString("ContactImportUploadContactImagesOptionLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Static, read-only, resolved through resourceCulture.
        /// </summary>
        public static string ContactImportWebsiteLabel {
            get {
                return ResourceManager.GetString("ContactImportWebsiteLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Last ContactImport key; the group ends here.
        /// </summary>
        public static string ContactImportWorkLabel {
            get {
                return ResourceManager.GetString("ContactImportWorkLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched anew on each read, with the culture current at that moment.
        /// </summary>
        public static string ContentLoadingConnectionError {
            get {
                return ResourceManager.GetString("ContentLoadingConnectionError", resourceCulture);
            }
        }

        /// <summary>
        /// Key literal and resx entry name must stay identical.
        /// </summary>
        public static string ContinueEditingDocument {
            get {
                return ResourceManager.GetString("ContinueEditingDocument", resourceCulture);
            }
        }

        /// <summary>
        /// First of the CrashReport keys; each resolves separately.
        /// </summary>
        public static string CrashReportCheckForAppUpdateMessageAdditionalText {
            get {
                return ResourceManager.GetString("CrashReportCheckForAppUpdateMessageAdditionalText", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the additional-text variant just above.
        /// </summary>
        public static string CrashReportCheckForAppUpdateMessageStandalone {
            get {
                return ResourceManager.GetString("CrashReportCheckForAppUpdateMessageStandalone", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the other CrashReport entries.
        /// </summary>
        public static string CrashReportPopUpAlwaysSend {
            get {
                return ResourceManager.GetString("CrashReportPopUpAlwaysSend", resourceCulture);
            }
        }

        /// <summary>
        /// Returned exactly as the resource holds it; nothing is formatted here.
        /// </summary>
        public static string CrashReportPopUpMessage {
            get {
                return ResourceManager.GetString("CrashReportPopUpMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the send entries around it.
        /// </summary>
        public static string CrashReportPopUpNoSend {
            get {
                return ResourceManager.GetString("CrashReportPopUpNoSend", resourceCulture);
            }
        }

        /// <summary>
        /// One GetString call per read under this literal.
        /// </summary>
        public static string CrashReportPopUpSend {
            get {
                return ResourceManager.GetString("CrashReportPopUpSend", resourceCulture);
            }
        }

        /// <summary>
        /// Last CrashReport key; looked up like the rest.
        /// </summary>
        public static string CrashReportPopUpTitle {
            get {
                return ResourceManager.GetString("CrashReportPopUpTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Language follows resourceCulture when read.
        /// </summary>
        public static string CurrentWeek {
            get {
                return ResourceManager.GetString("CurrentWeek", resourceCulture);
            }
        }

        /// <summary>
        /// First of the DataObjectJournal keys; each is its own lookup.
        /// </summary>
        public static string DataObjectJournalActionDataObjectDeleted {
            get {
                return ResourceManager.GetString("DataObjectJournalActionDataObjectDeleted", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the deleted variant above.
        /// </summary>
        public static string DataObjectJournalActionDataObjectRestored {
            get {
                return ResourceManager.GetString("DataObjectJournalActionDataObjectRestored", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern; only the key differs.
        /// </summary>
        public static string DataObjectJournalDiffDetailFormBackButtonLabel {
            get {
                return ResourceManager.GetString("DataObjectJournalDiffDetailFormBackButtonLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched on every access, never cached here.
        /// </summary>
        public static string DataObjectJournalEmptyMessage {
            get {
                return ResourceManager.GetString("DataObjectJournalEmptyMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Looked up separately from the old-value caption below.
        /// </summary>
        public static string DataObjectJournalNewValueCaption {
            get {
                return ResourceManager.GetString("DataObjectJournalNewValueCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern as the new-value caption.
        /// </summary>
        public static string DataObjectJournalOldValueCaption {
            get {
                return ResourceManager.GetString("DataObjectJournalOldValueCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Last DataObjectJournal key.
        /// </summary>
        public static string DataObjectJournalPageCaption {
            get {
                return ResourceManager.GetString("DataObjectJournalPageCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Read-only static backed by this key only.
        /// </summary>
        public static string DefaultImageQualitySettingCaption {
            get {
                return ResourceManager.GetString("DefaultImageQualitySettingCaption", resourceCulture);
            }
        }

        /// <summary>
        /// First of the DeleteDataObject keys; nothing is formatted here.
        /// </summary>
        public static string DeleteDataObjectConfirmationDialogMessage {
            get {
                return ResourceManager.GetString("DeleteDataObjectConfirmationDialogMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Separate lookup from the message above.
        /// </summary>
        public static string DeleteDataObjectConfirmationDialogTitle {
            get {
                return ResourceManager.GetString("DeleteDataObjectConfirmationDialogTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the neighbouring entries.
        /// </summary>
        public static string DeleteDataObjectRequestCancelLabel {
            get {
                return ResourceManager.GetString("DeleteDataObjectRequestCancelLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched anew on each read.
        /// </summary>
        public static string DeleteDataObjectRequestSuccessLabel {
            get {
                return ResourceManager.GetString("DeleteDataObjectRequestSuccessLabel", resourceCulture);
            }
        }

        /// <summary>
        /// First of the DesktopShortcut keys.
        /// </summary>
        public static string DesktopShortcutNotAvailable {
            get {
                return ResourceManager.GetString("DesktopShortcutNotAvailable", resourceCulture);
            }
        }

        /// <summary>
        /// Single lookup with this literal on every read.
        /// </summary>
        public static string DesktopShortcutTitleAccess {
            get {
                return ResourceManager.GetString("DesktopShortcutTitleAccess", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the access title above.
        /// </summary>
        public static string DesktopShortcutTitleCreation {
            get {
                return ResourceManager.GetString("DesktopShortcutTitleCreation", resourceCulture);
            }
        }

        /// <summary>
        /// First of the Dialog keys, each a separate lookup.
        /// </summary>
        public static string DialogCancel {
            get {
                return ResourceManager.GetString("DialogCancel", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the other Dialog entries.
        /// </summary>
        public static string DialogClose {
            get {
                return ResourceManager.GetString("DialogClose", resourceCulture);
            }
        }

        /// <summary>
        /// Returned exactly as stored; the caller supplies any file detail.
        /// </summary>
        public static string DialogDownloadingFileText {
            get {
                return ResourceManager.GetString("DialogDownloadingFileText", resourceCulture);
            }
        }

        /// <summary>
        /// Looked up under this exact literal.
        /// </summary>
        public static string DialogGoToStoreButton {
            get {
                return ResourceManager.GetString("DialogGoToStoreButton", resourceCulture);
            }
        }

        /// <summary>
        /// Language follows resourceCulture at read time.
        /// </summary>
        public static string DialogHintTitle {
            get {
                return ResourceManager.GetString("DialogHintTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the Yes and Ok button texts.
        /// </summary>
        public static string DialogNoButtonText {
            get {
                return ResourceManager.GetString("DialogNoButtonText", resourceCulture);
            }
        }

        /// <summary>
        /// One GetString call per access.
        /// </summary>
        public static string DialogOkButtonText {
            get {
                return ResourceManager.GetString("DialogOkButtonText", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched fresh every time.
        /// </summary>
        public static string DialogOverflowMenuTitle {
            get {
                return ResourceManager.GetString("DialogOverflowMenuTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern; only the key differs.
        /// </summary>
        public static string DialogRemoveButtonText {
            get {
                return ResourceManager.GetString("DialogRemoveButtonText", resourceCulture);
            }
        }

        /// <summary>
        /// Read-only; the text comes only from the resource entry.
        /// </summary>
        public static string DialogRetry {
            get {
                return ResourceManager.GetString("DialogRetry", resourceCulture);
            }
        }

        /// <summary>
        /// Key literal must match the resx entry name.
        /// </summary>
        public static string DialogSave {
            get {
                return ResourceManager.GetString("DialogSave", resourceCulture);
            }
        }

        /// <summary>
        /// Nothing is formatted here.
        /// </summary>
        public static string DialogWantToTakeMorePhoto {
            get {
                return ResourceManager.GetString("DialogWantToTakeMorePhoto", resourceCulture);
            }
        }

        /// <summary>
        /// Last Dialog key of this run.
        /// </summary>
        public static string DialogYesButtonText {
            get {
                return ResourceManager.GetString("DialogYesButtonText", resourceCulture);
            }
        }

        /// <summary>
        /// Resolved through resourceCulture like every getter here.
        /// </summary>
        public static string DisplayContactDetailsMapPopupLinkTitle {
            get {
                return ResourceManager.GetString("DisplayContactDetailsMapPopupLinkTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Single lookup per read.
        /// </summary>
        public static string DisplayMoreRights {
            get {
                return ResourceManager.GetString("DisplayMoreRights", resourceCulture);
            }
        }

        /// <summary>
        /// First of the DocumentAction keys; each resolves separately.
        /// </summary>
        public static string DocumentActionAutomaticEditComment {
            get {
                return ResourceManager.GetString("DocumentActionAutomaticEditComment", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the other DocumentAction entries.
        /// </summary>
        public static string DocumentActionDiscardChanges {
            get {
                return ResourceManager.GetString("DocumentActionDiscardChanges", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the download-and-open variant below.
        /// </summary>
        public static string DocumentActionDownloadAndEdit {
            get {
                return ResourceManager.GetString("DocumentActionDownloadAndEdit", resourceCulture);
            }
        }

        /// <summary>
        /// Looked up independently of the edit variant above.
        /// </summary>
        public static string DocumentActionDownloadAndOpen {
            get {
                return ResourceManager.GetString("DocumentActionDownloadAndOpen", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched anew on each read.
        /// </summary>
        public static string DocumentActionDownloading {
            get {
                return ResourceManager.GetString("DocumentActionDownloading", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern; only the key differs.
        /// </summary>
        public static string DocumentActionEdit {
            get {
                return ResourceManager.GetString("DocumentActionEdit", resourceCulture);
            }
        }

        /// <summary>
        /// Returned exactly as stored.
        /// </summary>
        public static string DocumentActionFileCannotBeDeleted {
            get {
                return ResourceManager.GetString("DocumentActionFileCannotBeDeleted", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the download-and-open entry.
        /// </summary>
        public static string DocumentActionOpen {
            get {
                return ResourceManager.GetString("DocumentActionOpen", resourceCulture);
            }
        }

        /// <summary>
        /// Key literal passed as written.
        /// </summary>
        public static string DocumentActionSaveChanges {
            get {
                return ResourceManager.GetString("DocumentActionSaveChanges", resourceCulture);
            }
        }

        /// <summary>
        /// One lookup per access.
        /// </summary>
        public static string DocumentActionSign {
            get {
                return ResourceManager.GetString("DocumentActionSign", resourceCulture);
            }
        }

        /// <summary>
        /// Language follows resourceCulture when read.
        /// </summary>
        public static string DocumentActionUnlock {
            get {
                return ResourceManager.GetString("DocumentActionUnlock", resourceCulture);
            }
        }

        /// <summary>
        /// Last DocumentAction key of this run.
        /// </summary>
        public static string DocumentActionUploading {
            get {
                return ResourceManager.GetString("DocumentActionUploading", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched fresh on every read.
        /// </summary>
        public static string DocumentChecksumError {
            get {
                return ResourceManager.GetString("DocumentChecksumError", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the discard check-in title below.
        /// </summary>
        public static string DocumentConfirmCheckInButtonTitle {
            get {
                return ResourceManager.GetString("DocumentConfirmCheckInButtonTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the confirm title above.
        /// </summary>
        public static string DocumentDiscardCheckInButtonTitle {
            get {
                return ResourceManager.GetString("DocumentDiscardCheckInButtonTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from DocumentActionDownloading.
        /// </summary>
        public static string DocumentDownloading {
            get {
                return ResourceManager.GetString("DocumentDownloading", resourceCulture);
            }
        }

        /// <summary>
        /// First of the DocumentEditingSaveChanges keys; the literal must match the resx name
        /// exactly.
        /// </summary>
        public static string DocumentEditingSaveChangesDialogCreateNewButon {
            get {
                return ResourceManager.GetString("DocumentEditingSaveChangesDialogCreateNewButon", resourceCulture);
            }
        }

        /// <summary>
        /// Looked up independently of the button captions around it.
        /// </summary>
        public static string DocumentEditingSaveChangesDialogMessage {
            get {
                return ResourceManager.GetString("DocumentEditingSaveChangesDialogMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern; only the key differs.
        /// </summary>
        public static string DocumentEditingSaveChangesDialogSaveChangesButton {
            get {
                return ResourceManager.GetString("DocumentEditingSaveChangesDialogSaveChangesButton", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the single-target message above.
        /// </summary>
        public static string DocumentEditingSaveChangesMultipleTargetsDialogMessage {
            get {
                return ResourceManager.GetString("DocumentEditingSaveChangesMultipleTargetsDialogMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched anew, like the other save-changes entries.
        /// </summary>
        public static string DocumentEditingSaveChangesOfflineDialogMessage {
            get {
                return ResourceManager.GetString("DocumentEditingSaveChangesOfflineDialogMessage", resourceCulture);
            }
        }

        /// <summary>
        /// First of the DocumentFileType keys.
        /// </summary>
        public static string DocumentFileTypeArchive {
            get {
                return ResourceManager.GetString("DocumentFileTypeArchive", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the archive entry.
        /// </summary>
        public static string DocumentFileTypeDefault {
            get {
                return ResourceManager.GetString("DocumentFileTypeDefault", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the type names above.
        /// </summary>
        public static string DocumentFileTypeFieldLabel {
            get {
                return ResourceManager.GetString("DocumentFileTypeFieldLabel", resourceCulture);
            }
        }

        /// <summary>
        /// First of the DocumentIsBeing and DocumentIsEdited keys; each resolves alone.
        /// </summary>
        public static string DocumentIsBeingSignedByCurrentUserOrEditedOnAnOtherDevice {
            get {
                return ResourceManager.GetString("DocumentIsBeingSignedByCurrentUserOrEditedOnAnOtherDevice", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the other-device variant below.
        /// </summary>
        public static string DocumentIsEditedByCurrentUser {
            get {
                return ResourceManager.GetString("DocumentIsEditedByCurrentUser", resourceCulture);
            }
        }

        /// <summary>
        /// Looked up independently of the current-user entry above.
        /// </summary>
        public static string DocumentIsEditedByCurrentUserOnAnOtherDevice {
            get {
                return ResourceManager.GetString("DocumentIsEditedByCurrentUserOnAnOtherDevice", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern; only the key differs.
        /// </summary>
        public static string DocumentIsEditedByOtherUser {
            get {
                return ResourceManager.GetString("DocumentIsEditedByOtherUser", resourceCulture);
            }
        }

        /// <summary>
        /// Returned exactly as stored; any formatting is left to the caller.
        /// </summary>
        public static string DocumentManagementOpenedFileForExternalCheckInFormatString {
            get {
                return ResourceManager.GetString("DocumentManagementOpenedFileForExternalCheckInFormatString", resourceCulture);
            }
        }

        /// <summary>
        /// First of the DocumentSigning keys.
        /// </summary>
        public static string DocumentSigningApplySignatureButton {
            get {
                return ResourceManager.GetString("DocumentSigningApplySignatureButton", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern as the signing entries around it.
        /// </summary>
        public static string DocumentSigningPageLoadingFailedErrorMessage {
            get {
                return ResourceManager.GetString("DocumentSigningPageLoadingFailedErrorMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the read-only message below.
        /// </summary>
        public static string DocumentSigningPdfCannotBeOpenedErrorMessage {
            get {
                return ResourceManager.GetString("DocumentSigningPdfCannotBeOpenedErrorMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched anew on each read.
        /// </summary>
        public static string DocumentSigningPdfReadonlyErrorMessage {
            get {
                return ResourceManager.GetString("DocumentSigningPdfReadonlyErrorMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Single GetString call with this literal.
        /// </summary>
        public static string DocumentSigningSaveButton {
            get {
                return ResourceManager.GetString("DocumentSigningSaveButton", resourceCulture);
            }
        }

        /// <summary>
        /// Language follows resourceCulture at the time of reading.
        /// </summary>
        public static string DocumentSigningSignaturePadTitle {
            get {
                return ResourceManager.GetString("DocumentSigningSignaturePadTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Last DocumentSigning key.
        /// </summary>
        public static string DocumentSigningViewerTitle {
            get {
                return ResourceManager.GetString("DocumentSigningViewerTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the unlock prompt text below.
        /// </summary>
        public static string DocumentUnlockDetectedDialogText {
            get {
                return ResourceManager.GetString("DocumentUnlockDetectedDialogText", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the unlock-detected entry.
        /// </summary>
        public static string DocumentUnlockPromptDialogText {
            get {
                return ResourceManager.GetString("DocumentUnlockPromptDialogText", resourceCulture);
            }
        }

        /// <summary>
        /// Read-only static resolved on every access.
        /// </summary>
        public static string DoneButtonCaption {
            get {
                return ResourceManager.GetString("DoneButtonCaption", resourceCulture);
            }
        }

        /// <summary>
        /// First of the DossierAddress keys; each is its own lookup.
        /// </summary>
        public static string DossierAddressCompanyScope {
            get {
                return ResourceManager.GetString("DossierAddressCompanyScope", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the company scope entry.
        /// </summary>
        public static string DossierAddressContactPersonScope {
            get {
                return ResourceManager.GetString("DossierAddressContactPersonScope", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched anew on each read.
        /// </summary>
        public static string DossierAddressCorporateScope {
            get {
                return ResourceManager.GetString("DossierAddressCorporateScope", resourceCulture);
            }
        }

        /// <summary>
        /// Last DossierAddress key.
        /// </summary>
        public static string DossierAddressOverallScope {
            get {
                return ResourceManager.GetString("DossierAddressOverallScope", resourceCulture);
            }
        }

        /// <summary>
        /// Key literal must match the resx entry name.
        /// </summary>
        public static string DossierCaption {
            get {
                return ResourceManager.GetString("DossierCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern; only the key differs.
        /// </summary>
        public static string DossierFilterPopupTitle {
            get {
                return ResourceManager.GetString("DossierFilterPopupTitle", resourceCulture);
            }
        }

        /// <summary>
        /// One lookup per access.
        /// </summary>
        public static string DossierSelectAll {
            get {
                return ResourceManager.GetString("DossierSelectAll", resourceCulture);
            }
        }

        /// <summary>
        /// Returned exactly as stored for the current culture.
        /// </summary>
        public static string DownloadFailed {
            get {
                return ResourceManager.GetString("DownloadFailed", resourceCulture);
            }
        }

        /// <summary>
        /// First of the DuplicateCreateForm keys; each resolves independently.
        /// </summary>
        public static string DuplicateCreateFormMessageEditing {
            get {
                return ResourceManager.GetString("DuplicateCreateFormMessageEditing", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the without-links variant.
        /// </summary>
        public static string DuplicateCreateFormMessageWithLinks {
            get {
                return ResourceManager.GetString("DuplicateCreateFormMessageWithLinks", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as its neighbours.
        /// </summary>
        public static string DuplicateCreateFormMessageWithoutDistributionLists {
            get {
                return ResourceManager.GetString("DuplicateCreateFormMessageWithoutDistributionLists", resourceCulture);
            }
        }

        /// <summary>
        /// Looked up independently of the with-links entry.
        /// </summary>
        public static string DuplicateCreateFormMessageWithoutLinks {
            get {
                return ResourceManager.GetString("DuplicateCreateFormMessageWithoutLinks", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched fresh each time; nothing is cached here.
        /// </summary>
        public static string DurationUnitDayPlural {
            get {
                return ResourceManager.GetString("DurationUnitDayPlural", resourceCulture);
            }
        }

        /// <summary>
        /// Single lookup with this literal.
        /// </summary>
        public static string EmbeddedListExtendedListButtonDefaultCaption {
            get {
                return ResourceManager.GetString("EmbeddedListExtendedListButtonDefaultCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Language follows resourceCulture when read.
        /// </summary>
        public static string ErrorMessageFeatureRequiresInternetConnection {
            get {
                return ResourceManager.GetString("ErrorMessageFeatureRequiresInternetConnection", resourceCulture);
            }
        }

        /// <summary>
        /// Returned exactly as the entry stores it.
        /// </summary>
        public static string ErrorMessageUploadPhotoOverTwentyMegabytes {
            get {
                return ResourceManager.GetString("ErrorMessageUploadPhotoOverTwentyMegabytes", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the Paris entry below.
        /// </summary>
        public static string ExpensesNonIsoCodeAreaGeneva {
            get {
                return ResourceManager.GetString("ExpensesNonIsoCodeAreaGeneva", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the Geneva entry above.
        /// </summary>
        public static string ExpensesNonIsoCodeAreaParis {
            get {
                return ResourceManager.GetString("ExpensesNonIsoCodeAreaParis", resourceCulture);
            }
        }

        /// <summary>
        /// First of the ExternalParticipantEditor keys.
        /// </summary>
        public static string ExternalParticipantEditorContactSearchPlaceholder {
            get {
                return ResourceManager.GetString("ExternalParticipantEditorContactSearchPlaceholder", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern; only the key differs.
        /// </summary>
        public static string ExternalParticipantEditorContactsTabTitle {
            get {
                return ResourceManager.GetString("ExternalParticipantEditorContactsTabTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the contacts tab title.
        /// </summary>
        public static string ExternalParticipantEditorEmailAddressesTabTitle {
            get {
                return ResourceManager.GetString("ExternalParticipantEditorEmailAddressesTabTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched anew on each read.
        /// </summary>
        public static string ExternalParticipantEditorEmailInputPlaceholder {
            get {
                return ResourceManager.GetString("ExternalParticipantEditorEmailInputPlaceholder", resourceCulture);
            }
        }

        /// <summary>
        /// Last ExternalParticipantEditor key.
        /// </summary>
        public static string ExternalParticipantEditorInvalidEmailMessage {
            get {
                return ResourceManager.GetString("ExternalParticipantEditorInvalidEmailMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the editor entries above.
        /// </summary>
        public static string ExternalParticipantsCaption {
            get {
                return ResourceManager.GetString("ExternalParticipantsCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Read-only static backed by this key.
        /// </summary>
        public static string FavoritesViewText {
            get {
                return ResourceManager.GetString("FavoritesViewText", resourceCulture);
            }
        }

        /// <summary>
        /// First of the FieldChangeSuggestionDialog keys.
        /// </summary>
        public static string FieldChangeSuggestionDialogCaption {
            get {
                return ResourceManager.GetString("FieldChangeSuggestionDialogCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Returned exactly as stored; any formatting is left to the caller.
        /// </summary>
        public static string FieldChangeSuggestionDialogPhoneNumberFormatMessage {
            get {
                return ResourceManager.GetString("FieldChangeSuggestionDialogPhoneNumberFormatMessage", resourceCulture);
            }
        }

        /// <summary>
        /// First of the FieldTitle keys; each resolves on its own.
        /// </summary>
        public static string FieldTitleAppointmentEventName {
            get {
                return ResourceManager.GetString("FieldTitleAppointmentEventName", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the other FieldTitle entries.
        /// </summary>
        public static string FieldTitleCaption {
            get {
                return ResourceManager.GetString("FieldTitleCaption", resourceCulture);
            }
        }

        /// <summary>
        /// One lookup per access.
        /// </summary>
        public static string FieldTitleDescription {
            get {
                return ResourceManager.GetString("FieldTitleDescription", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the other Dossier field titles.
        /// </summary>
        public static string FieldTitleDossierCategory {
            get {
                return ResourceManager.GetString("FieldTitleDossierCategory", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched anew on each read.
        /// </summary>
        public static string FieldTitleDossierKeyword {
            get {
                return ResourceManager.GetString("FieldTitleDossierKeyword", resourceCulture);
            }
        }

        /// <summary>
        /// Key literal must stay identical to the resx name.
        /// </summary>
        public static string FieldTitleDossierPlusInfo {
            get {
                return ResourceManager.GetString("FieldTitleDossierPlusInfo", resourceCulture);
            }
        }

        /// <summary>
        /// Language follows resourceCulture at read time.
        /// </summary>
        public static string FieldTitleDossierSortDate {
            get {
                return ResourceManager.GetString("FieldTitleDossierSortDate", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern; only the key differs.
        /// </summary>
        public static string FieldTitleOpportunityPositionProductName {
            get {
                return ResourceManager.GetString("FieldTitleOpportunityPositionProductName", resourceCulture);
            }
        }

        /// <summary>
        /// Last FieldTitle key.
        /// </summary>
        public static string FieldTitleRegistrationVenue {
            get {
                return ResourceManager.GetString("FieldTitleRegistrationVenue", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the true variant below; the caller picks by value.
        /// </summary>
        public static string FieldValueBooleanFalse {
            get {
                return ResourceManager.GetString("FieldValueBooleanFalse", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the false variant above.
        /// </summary>
        public static string FieldValueBooleanTrue {
            get {
                return ResourceManager.GetString("FieldValueBooleanTrue", resourceCulture);
            }
        }

        /// <summary>
        /// First of the FileUploadBlocked keys.
        /// </summary>
        public static string FileUploadBlockedByMissingExtension {
            get {
                return ResourceManager.GetString("FileUploadBlockedByMissingExtension", resourceCulture);
            }
        }

        /// <summary>
        /// Separate lookup from the missing-extension entry.
        /// </summary>
        public static string FileUploadBlockedByPopupMessage {
            get {
                return ResourceManager.GetString("FileUploadBlockedByPopupMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched fresh on every read.
        /// </summary>
        public static string FingerprintTooManyFailedAttemptsMessage {
            get {
                return ResourceManager.GetString("FingerprintTooManyFailedAttemptsMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Single GetString call with this literal.
        /// </summary>
        public static string FollowupAppointmentConfirmationDialog {
            get {
                return ResourceManager.GetString("FollowupAppointmentConfirmationDialog", resourceCulture);
            }
        }

        /// <summary>
        /// First of the ForeignEditPermission keys; each resolves separately.
        /// </summary>
        public static string ForeignEditPermissionConfidential {
            get {
                return ResourceManager.GetString("ForeignEditPermissionConfidential", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the other permission entries.
        /// </summary>
        public static string ForeignEditPermissionDelete {
            get {
                return ResourceManager.GetString("ForeignEditPermissionDelete", resourceCulture);
            }
        }

        /// <summary>
        /// Looked up under this exact literal.
        /// </summary>
        public static string ForeignEditPermissionDuplicate {
            get {
                return ResourceManager.GetString("ForeignEditPermissionDuplicate", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched anew on each read.
        /// </summary>
        public static string ForeignEditPermissionEdit {
            get {
                return ResourceManager.GetString("ForeignEditPermissionEdit", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the permission value names around it.
        /// </summary>
        public static string ForeignEditPermissionFieldCaption {
            get {
                return ResourceManager.GetString("ForeignEditPermissionFieldCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern; only the key differs.
        /// </summary>
        public static string ForeignEditPermissionFull {
            get {
                return ResourceManager.GetString("ForeignEditPermissionFull", resourceCulture);
            }
        }

        /// <summary>
        /// One lookup per access.
        /// </summary>
        public static string ForeignEditPermissionMove {
            get {
                return ResourceManager.GetString("ForeignEditPermissionMove", resourceCulture);
            }
        }

        /// <summary>
        /// Language follows resourceCulture when read.
        /// </summary>
        public static string ForeignEditPermissionPrivate {
            get {
                return ResourceManager.GetString("ForeignEditPermissionPrivate", resourceCulture);
            }
        }

        /// <summary>
        /// Last ForeignEditPermission key.
        /// </summary>
        public static string ForeignEditPermissionRead {
            get {
                return ResourceManager.GetString("ForeignEditPermissionRead", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the on-edit variant below.
        /// </summary>
        public static string FormEventOnChangeFailedMessage {
            get {
                return ResourceManager.GetString("FormEventOnChangeFailedMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the on-change entry above.
        /// </summary>
        public static string FormEventOnEditFailedMessage {
            get {
                return ResourceManager.GetString("FormEventOnEditFailedMessage", resourceCulture);
            }
        }

        /// <summary>
        /// First of the FormattedTextField keys; each is its own lookup.
        /// </summary>
        public static string FormattedTextFieldImageScalingOptionLarge {
            get {
                return ResourceManager.GetString("FormattedTextFieldImageScalingOptionLarge", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the large and small options.
        /// </summary>
        public static string FormattedTextFieldImageScalingOptionMedium {
            get {
                return ResourceManager.GetString("FormattedTextFieldImageScalingOptionMedium", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched anew on each read.
        /// </summary>
        public static string FormattedTextFieldImageScalingOptionSmall {
            get {
                return ResourceManager.GetString("FormattedTextFieldImageScalingOptionSmall", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the scaling options above.
        /// </summary>
        public static string FormattedTextFieldInsertImageMenuCaption {
            get {
                return ResourceManager.GetString("FormattedTextFieldInsertImageMenuCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Last FormattedTextField key.
        /// </summary>
        public static string FormattedTextFieldNoConnectionErrorMessage {
            get {
                return ResourceManager.GetString("FormattedTextFieldNoConnectionErrorMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Read-only static resolved on every access.
        /// </summary>
        public static string GalleryTitle {
            get {
                return ResourceManager.GetString("GalleryTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the navigation-blocked text below.
        /// </summary>
        public static string GbtImportCouldNotReadFileErrorText {
            get {
                return ResourceManager.GetString("GbtImportCouldNotReadFileErrorText", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the read-file error above.
        /// </summary>
        public static string GbtImportNavigationBlockedErrorText {
            get {
                return ResourceManager.GetString("GbtImportNavigationBlockedErrorText", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the no-template message below.
        /// </summary>
        public static string GenerateReportErrorMessage {
            get {
                return ResourceManager.GetString("GenerateReportErrorMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Returned exactly as stored.
        /// </summary>
        public static string GenerateReportNoTemplateMessage {
            get {
                return ResourceManager.GetString("GenerateReportNoTemplateMessage", resourceCulture);
            }
        }

        /// <summary>
        /// First of the GroupedValues keys.
        /// </summary>
        public static string GroupedValuesAllGroupCaption {
            get {
                return ResourceManager.GetString("GroupedValuesAllGroupCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern; only the key differs.
        /// </summary>
        public static string GroupedValuesEmptyGroupCaption {
            get {
                return ResourceManager.GetString("GroupedValuesEmptyGroupCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched fresh each time.
        /// </summary>
        public static string GroupedValuesUnavailableValue {
            get {
                return ResourceManager.GetString("GroupedValuesUnavailableValue", resourceCulture);
            }
        }

        /// <summary>
        /// First of the HolidayPermissionStatus keys; each resolves alone.
        /// </summary>
        public static string HolidayPermissionStatusPermitted {
            get {
                return ResourceManager.GetString("HolidayPermissionStatusPermitted", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the permitted entry.
        /// </summary>
        public static string HolidayPermissionStatusPlanned {
            get {
                return ResourceManager.GetString("HolidayPermissionStatusPlanned", resourceCulture);
            }
        }

        /// <summary>
        /// Last HolidayPermissionStatus key.
        /// </summary>
        public static string HolidayPermissionStatusRequested {
            get {
                return ResourceManager.GetString("HolidayPermissionStatusRequested", resourceCulture);
            }
        }

        /// <summary>
        /// Looked up like any other entry, by this exact literal.
        /// </summary>
        public static string IAppSpecificStrings {
            get {
                return ResourceManager.GetString("IAppSpecificStrings", resourceCulture);
            }
        }

        /// <summary>
        /// First of the ImageQualitySelector keys.
        /// </summary>
        public static string ImageQualitySelectorItemCaptionMedium {
            get {
                return ResourceManager.GetString("ImageQualitySelectorItemCaptionMedium", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the medium and small captions.
        /// </summary>
        public static string ImageQualitySelectorItemCaptionOriginal {
            get {
                return ResourceManager.GetString("ImageQualitySelectorItemCaptionOriginal", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as its neighbours.
        /// </summary>
        public static string ImageQualitySelectorItemCaptionSmall {
            get {
                return ResourceManager.GetString("ImageQualitySelectorItemCaptionSmall", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched anew on each read.
        /// </summary>
        public static string ImageQualitySelectorItemExplanationMedium {
            get {
                return ResourceManager.GetString("ImageQualitySelectorItemExplanationMedium", resourceCulture);
            }
        }

        /// <summary>
        /// Last ImageQualitySelector key.
        /// </summary>
        public static string ImageQualitySelectorLabel {
            get {
                return ResourceManager.GetString("ImageQualitySelectorLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Single lookup per access.
        /// </summary>
        public static string InAppCockpitName {
            get {
                return ResourceManager.GetString("InAppCockpitName", resourceCulture);
            }
        }

        /// <summary>
        /// First of the IntroductionPage keys; each resolves separately.
        /// </summary>
        public static string IntroductionPageEnterLoginDataCaption {
            get {
                return ResourceManager.GetString("IntroductionPageEnterLoginDataCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the neighbouring entries.
        /// </summary>
        public static string IntroductionPageLoginWithDemoAccountCaption {
            get {
                return ResourceManager.GetString("IntroductionPageLoginWithDemoAccountCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Key literal must match the resx entry name.
        /// </summary>
        public static string IntroductionPageLoginWithQRCode {
            get {
                return ResourceManager.GetString("IntroductionPageLoginWithQRCode", resourceCulture);
            }
        }

        /// <summary>
        /// Language follows resourceCulture at read time.
        /// </summary>
        public static string IntroductionPageWelcomeText {
            get {
                return ResourceManager.GetString("IntroductionPageWelcomeText", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the server version message below.
        /// </summary>
        public static string InvalidSSLCertificateErrorMessage {
            get {
                return ResourceManager.GetString("InvalidSSLCertificateErrorMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern; only the key differs.
        /// </summary>
        public static string InvalidServerVersionErrorMessage {
            get {
                return ResourceManager.GetString("InvalidServerVersionErrorMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Returned exactly as stored; any formatting is left to the caller.
        /// </summary>
        public static string LastLoggedOnMessage {
            get {
                return ResourceManager.GetString("LastLoggedOnMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the offline variant below.
        /// </summary>
        public static string LastUsedCaption {
            get {
                return ResourceManager.GetString("LastUsedCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Looked up independently of the plain caption above.
        /// </summary>
        public static string LastUsedOfflineCaption {
            get {
                return ResourceManager.GetString("LastUsedOfflineCaption", resourceCulture);
            }
        }

        /// <summary>
        /// First of the LeadStatusSuggestionValue keys.
        /// </summary>
        public static string LeadStatusSuggestionValueConverted {
            get {
                return ResourceManager.GetString("LeadStatusSuggestionValueConverted", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the other status values.
        /// </summary>
        public static string LeadStatusSuggestionValueEntered {
            get {
                return ResourceManager.GetString("LeadStatusSuggestionValueEntered", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched anew on each read.
        /// </summary>
        public static string LeadStatusSuggestionValueNew {
            get {
                return ResourceManager.GetString("LeadStatusSuggestionValueNew", resourceCulture);
            }
        }

        /// <summary>
        /// Last LeadStatusSuggestionValue key.
        /// </summary>
        public static string LeadStatusSuggestionValueQualified {
            get {
                return ResourceManager.GetString("LeadStatusSuggestionValueQualified", resourceCulture);
            }
        }

        /// <summary>
        /// One lookup per access.
        /// </summary>
        public static string LinkTypeGeneral {
            get {
                return ResourceManager.GetString("LinkTypeGeneral", resourceCulture);
            }
        }

        /// <summary>
        /// Read-only static backed only by this key.
        /// </summary>
        public static string ListCaption {
            get {
                return ResourceManager.GetString("ListCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the more-elements caption below.
        /// </summary>
        public static string ListExtendedItemCaptionDetails {
            get {
                return ResourceManager.GetString("ListExtendedItemCaptionDetails", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the details caption.
        /// </summary>
        public static string ListExtendedItemCaptionMoreElements {
            get {
                return ResourceManager.GetString("ListExtendedItemCaptionMoreElements", resourceCulture);
            }
        }

        /// <summary>
        /// The literal is passed as written; keep it identical to the resx name.
        /// </summary>
        public static string LoginBackToIntrodoctionPageCaption {
            get {
                return ResourceManager.GetString("LoginBackToIntrodoctionPageCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched fresh on every read.
        /// </summary>
        public static string LoginFingerprintDialog {
            get {
                return ResourceManager.GetString("LoginFingerprintDialog", resourceCulture);
            }
        }

        /// <summary>
        /// First of the LoginFragment keys; each resolves independently.
        /// </summary>
        public static string LoginFragmentOAuthMessageText {
            get {
                return ResourceManager.GetString("LoginFragmentOAuthMessageText", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the OAuth message text above.
        /// </summary>
        public static string LoginFragmentOAuthMessageTitle {
            get {
                return ResourceManager.GetString("LoginFragmentOAuthMessageTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern; only the key differs.
        /// </summary>
        public static string LoginFragmentQrCodeContinueButton {
            get {
                return ResourceManager.GetString("LoginFragmentQrCodeContinueButton", resourceCulture);
            }
        }

        /// <summary>
        /// Returned exactly as stored.
        /// </summary>
        public static string LoginFragmentQrCodeInstructions {
            get {
                return ResourceManager.GetString("LoginFragmentQrCodeInstructions", resourceCulture);
            }
        }

        /// <summary>
        /// Last of the QR code login fragment entries.
        /// </summary>
        public static string LoginFragmentQrCodeTitle {
            get {
                return ResourceManager.GetString("LoginFragmentQrCodeTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the security request text below.
        /// </summary>
        public static string LoginFragmentSecurityHintText {
            get {
                return ResourceManager.GetString("LoginFragmentSecurityHintText", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the security hint text.
        /// </summary>
        public static string LoginFragmentSecurityRequestText {
            get {
                return ResourceManager.GetString("LoginFragmentSecurityRequestText", resourceCulture);
            }
        }

        /// <summary>
        /// Language follows resourceCulture when read.
        /// </summary>
        public static string LoginFragmentSecurityTitle {
            get {
                return ResourceManager.GetString("LoginFragmentSecurityTitle", resourceCulture);
            }
        }

        /// <summary>
        /// First of the type selection entries.
        /// </summary>
        public static string LoginFragmentTypeSelectionActivation {
            get {
                return ResourceManager.GetString("LoginFragmentTypeSelectionActivation", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the other type selection entries.
        /// </summary>
        public static string LoginFragmentTypeSelectionAppConfig {
            get {
                return ResourceManager.GetString("LoginFragmentTypeSelectionAppConfig", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched anew on each read.
        /// </summary>
        public static string LoginFragmentTypeSelectionCustomServer {
            get {
                return ResourceManager.GetString("LoginFragmentTypeSelectionCustomServer", resourceCulture);
            }
        }

        /// <summary>
        /// One lookup per access.
        /// </summary>
        public static string LoginFragmentTypeSelectionLogonData {
            get {
                return ResourceManager.GetString("LoginFragmentTypeSelectionLogonData", resourceCulture);
            }
        }

        /// <summary>
        /// Last LoginFragment key.
        /// </summary>
        public static string LoginFragmentTypeSelectionQrCode {
            get {
                return ResourceManager.GetString("LoginFragmentTypeSelectionQrCode", resourceCulture);
            }
        }

        /// <summary>
        /// First of the LoginScreen keys.
        /// </summary>
        public static string LoginScreenPasswordLabel {
            get {
                return ResourceManager.GetString("LoginScreenPasswordLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern as the other LoginScreen labels.
        /// </summary>
        public static string LoginScreenPortLabel {
            get {
                return ResourceManager.GetString("LoginScreenPortLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the port label.
        /// </summary>
        public static string LoginScreenServerLabel {
            get {
                return ResourceManager.GetString("LoginScreenServerLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched fresh each time.
        /// </summary>
        public static string LoginScreenTenantLabel {
            get {
                return ResourceManager.GetString("LoginScreenTenantLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Last LoginScreen key.
        /// </summary>
        public static string LoginScreenUserNameLabel {
            get {
                return ResourceManager.GetString("LoginScreenUserNameLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Read-only static resolved on every access.
        /// </summary>
        public static string LogoutButtonLabel {
            get {
                return ResourceManager.GetString("LogoutButtonLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Single GetString call with this literal.
        /// </summary>
        public static string LogsSendButton {
            get {
                return ResourceManager.GetString("LogsSendButton", resourceCulture);
            }
        }

        /// <summary>
        /// Language follows resourceCulture at read time.
        /// </summary>
        public static string MapAppSelectionAlwaysAskLabel {
            get {
                return ResourceManager.GetString("MapAppSelectionAlwaysAskLabel", resourceCulture);
            }
        }

        /// <summary>
        /// First of the MapContactsList keys.
        /// </summary>
        public static string MapContactsListCaption {
            get {
                return ResourceManager.GetString("MapContactsListCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the list caption above.
        /// </summary>
        public static string MapContactsListResetSelectionButtonLabel {
            get {
                return ResourceManager.GetString("MapContactsListResetSelectionButtonLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Returned exactly as stored; any count goes in at the caller.
        /// </summary>
        public static string MapContactsListTotalNumberLabel {
            get {
                return ResourceManager.GetString("MapContactsListTotalNumberLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the notification title below.
        /// </summary>
        public static string MdmAppConfigChangedNotificationMessage {
            get {
                return ResourceManager.GetString("MdmAppConfigChangedNotificationMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern as the message above.
        /// </summary>
        public static string MdmAppConfigChangedNotificationTitle {
            get {
                return ResourceManager.GetString("MdmAppConfigChangedNotificationTitle", resourceCulture);
            }
        }

        /// <summary>
        /// First of the NestedEdit keys; each resolves separately.
        /// </summary>
        public static string NestedEditApplyCommandLabel {
            get {
                return ResourceManager.GetString("NestedEditApplyCommandLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the positive caption and title.
        /// </summary>
        public static string NestedEditDiscardNestedRecordsDialogMessage {
            get {
                return ResourceManager.GetString("NestedEditDiscardNestedRecordsDialogMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as its neighbours.
        /// </summary>
        public static string NestedEditDiscardNestedRecordsDialogPositiveCaption {
            get {
                return ResourceManager.GetString("NestedEditDiscardNestedRecordsDialogPositiveCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched anew on each read.
        /// </summary>
        public static string NestedEditDiscardNestedRecordsDialogTitle {
            get {
                return ResourceManager.GetString("NestedEditDiscardNestedRecordsDialogTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Key literal must match the resx entry name.
        /// </summary>
        public static string NestedEditDuplicateCheckSaveDescendantWarning {
            get {
                return ResourceManager.GetString("NestedEditDuplicateCheckSaveDescendantWarning", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the with-nested-records variant below.
        /// </summary>
        public static string NestedEditUnlinkUncommittedRecordDialogMessage {
            get {
                return ResourceManager.GetString("NestedEditUnlinkUncommittedRecordDialogMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Last NestedEdit key.
        /// </summary>
        public static string NestedEditUnlinkUncommittedRecordWithNestedRecordsDialogMessage {
            get {
                return ResourceManager.GetString("NestedEditUnlinkUncommittedRecordWithNestedRecordsDialogMessage", resourceCulture);
            }
        }

        /// <summary>
        /// One lookup per access.
        /// </summary>
        public static string NetworkConnectionNotAvailableError {
            get {
                return ResourceManager.GetString("NetworkConnectionNotAvailableError", resourceCulture);
            }
        }

        /// <summary>
        /// Returned exactly as stored; joining it to a tag is left to the caller.
        /// </summary>
        public static string NewTagPostfix {
            get {
                return ResourceManager.GetString("NewTagPostfix", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the title below.
        /// </summary>
        public static string NfcReaderReadingDialogMessage {
            get {
                return ResourceManager.GetString("NfcReaderReadingDialogMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the message above.
        /// </summary>
        public static string NfcReaderReadingDialogTitle {
            get {
                return ResourceManager.GetString("NfcReaderReadingDialogTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched fresh each time.
        /// </summary>
        public static string NoAccess {
            get {
                return ResourceManager.GetString("NoAccess", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from NoDataRecordsExist.
        /// </summary>
        public static string NoDataRecordsAvailableMessage {
            get {
                return ResourceManager.GetString("NoDataRecordsAvailableMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern; only the key differs.
        /// </summary>
        public static string NoDataRecordsExist {
            get {
                return ResourceManager.GetString("NoDataRecordsExist", resourceCulture);
            }
        }

        /// <summary>
        /// Language follows resourceCulture when read.
        /// </summary>
        public static string NoSurveyTemplatesMessage {
            get {
                return ResourceManager.GetString("NoSurveyTemplatesMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Read-only static backed by this key.
        /// </summary>
        public static string NoTeamCalendarAvailableOfflineText {
            get {
                return ResourceManager.GetString("NoTeamCalendarAvailableOfflineText", resourceCulture);
            }
        }

        /// <summary>
        /// First of the Notification keys; each resolves independently.
        /// </summary>
        public static string NotificationContactAddedToDistributionList {
            get {
                return ResourceManager.GetString("NotificationContactAddedToDistributionList", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the added entry above.
        /// </summary>
        public static string NotificationContactCouldNotAddedToDistributionList {
            get {
                return ResourceManager.GetString("NotificationContactCouldNotAddedToDistributionList", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the removed entry below.
        /// </summary>
        public static string NotificationContactCouldNotRemovedFromDistributionList {
            get {
                return ResourceManager.GetString("NotificationContactCouldNotRemovedFromDistributionList", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched anew on each read.
        /// </summary>
        public static string NotificationContactRemovedFromDistributionList {
            get {
                return ResourceManager.GetString("NotificationContactRemovedFromDistributionList", resourceCulture);
            }
        }

        /// <summary>
        /// Single lookup with this literal.
        /// </summary>
        public static string NotificationForOfflineIndicatorRefresh {
            get {
                return ResourceManager.GetString("NotificationForOfflineIndicatorRefresh", resourceCulture);
            }
        }

        /// <summary>
        /// Returned exactly as stored.
        /// </summary>
        public static string NotificationForStartingMarkViewAsOffline {
            get {
                return ResourceManager.GetString("NotificationForStartingMarkViewAsOffline", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the failed variant below.
        /// </summary>
        public static string NotificationLinkingExistingDataObjectSucceeded {
            get {
                return ResourceManager.GetString("NotificationLinkingExistingDataObjectSucceeded", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern; only the key differs.
        /// </summary>
        public static string NotificationLinkingFailed {
            get {
                return ResourceManager.GetString("NotificationLinkingFailed", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the failed variant below.
        /// </summary>
        public static string NotificationMarkAsFavourite {
            get {
                return ResourceManager.GetString("NotificationMarkAsFavourite", resourceCulture);
            }
        }

        /// <summary>
        /// Looked up independently of the success entry.
        /// </summary>
        public static string NotificationMarkAsFavouriteFailed {
            get {
                return ResourceManager.GetString("NotificationMarkAsFavouriteFailed", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the record-level entries.
        /// </summary>
        public static string NotificationMarkViewAsFavourite {
            get {
                return ResourceManager.GetString("NotificationMarkViewAsFavourite", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the single-field variant below.
        /// </summary>
        public static string NotificationMultipleFieldsChanged {
            get {
                return ResourceManager.GetString("NotificationMultipleFieldsChanged", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched fresh every time.
        /// </summary>
        public static string NotificationNewCustomizationsAvailable {
            get {
                return ResourceManager.GetString("NotificationNewCustomizationsAvailable", resourceCulture);
            }
        }

        /// <summary>
        /// First of the NotificationOffline keys.
        /// </summary>
        public static string NotificationOfflineDisabledByInvalidLocalData {
            get {
                return ResourceManager.GetString("NotificationOfflineDisabledByInvalidLocalData", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as its neighbours.
        /// </summary>
        public static string NotificationOfflineEditOfFormattedNote {
            get {
                return ResourceManager.GetString("NotificationOfflineEditOfFormattedNote", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the continue-action entry below.
        /// </summary>
        public static string NotificationOfflineEditOfPositions {
            get {
                return ResourceManager.GetString("NotificationOfflineEditOfPositions", resourceCulture);
            }
        }

        /// <summary>
        /// Looked up independently of the positions message above.
        /// </summary>
        public static string NotificationOfflineEditOfPositionsContinueAction {
            get {
                return ResourceManager.GetString("NotificationOfflineEditOfPositionsContinueAction", resourceCulture);
            }
        }

        /// <summary>
        /// Key literal must match the resx entry name.
        /// </summary>
        public static string NotificationOfflineToManyRecordsInView {
            get {
                return ResourceManager.GetString("NotificationOfflineToManyRecordsInView", resourceCulture);
            }
        }

        /// <summary>
        /// Last NotificationOffline key.
        /// </summary>
        public static string NotificationOfflineToManyViews {
            get {
                return ResourceManager.GetString("NotificationOfflineToManyViews", resourceCulture);
            }
        }

        /// <summary>
        /// One lookup per access.
        /// </summary>
        public static string NotificationPermittedContactMethodAdded {
            get {
                return ResourceManager.GetString("NotificationPermittedContactMethodAdded", resourceCulture);
            }
        }

        /// <summary>
        /// Language follows resourceCulture at read time.
        /// </summary>
        public static string NotificationRecordSaved {
            get {
                return ResourceManager.GetString("NotificationRecordSaved", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the multiple-fields entry.
        /// </summary>
        public static string NotificationSingleFieldChanged {
            get {
                return ResourceManager.GetString("NotificationSingleFieldChanged", resourceCulture);
            }
        }

        /// <summary>
        /// The literal is passed as written; keep it identical to the resx name.
        /// </summary>
        public static string NotificationSucessfulObjectCreation {
            get {
                return ResourceManager.GetString("NotificationSucessfulObjectCreation", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the failed variant below.
        /// </summary>
        public static string NotificationUnmarkAsFavourite {
            get {
                return ResourceManager.GetString("NotificationUnmarkAsFavourite", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern as the mark-failed entry.
        /// </summary>
        public static string NotificationUnmarkAsFavouriteFailed {
            get {
                return ResourceManager.GetString("NotificationUnmarkAsFavouriteFailed", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the failed variant below.
        /// </summary>
        public static string NotificationUnmarkViewAsFavourite {
            get {
                return ResourceManager.GetString("NotificationUnmarkViewAsFavourite", resourceCulture);
            }
        }

        /// <summary>
        /// Last Notification key.
        /// </summary>
        public static string NotificationUnmarkViewAsFavouriteFailed {
            get {
                return ResourceManager.GetString("NotificationUnmarkViewAsFavouriteFailed", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the unmark label below.
        /// </summary>
        public static string OfflineAvailableMarkItemLabel {
            get {
                return ResourceManager.GetString("OfflineAvailableMarkItemLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the mark label above.
        /// </summary>
        public static string OfflineAvailableUnmarkItemLabel {
            get {
                return ResourceManager.GetString("OfflineAvailableUnmarkItemLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched anew on each read.
        /// </summary>
        public static string OfflineProductPositionCalculationErrorMessage {
            get {
                return ResourceManager.GetString("OfflineProductPositionCalculationErrorMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the open button label.
        /// </summary>
        public static string OnlineMeetingFieldLabel {
            get {
                return ResourceManager.GetString("OnlineMeetingFieldLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the terminal-specific variant below.
        /// </summary>
        public static string OpenArchiveMessage {
            get {
                return ResourceManager.GetString("OpenArchiveMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern as the plain archive message.
        /// </summary>
        public static string OpenArchiveMessageForWinRTTerminal {
            get {
                return ResourceManager.GetString("OpenArchiveMessageForWinRTTerminal", resourceCulture);
            }
        }

        /// <summary>
        /// First of the OpenCardScannerDialog keys.
        /// </summary>
        public static string OpenCardScannerDialogInstall {
            get {
                return ResourceManager.GetString("OpenCardScannerDialogInstall", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the install caption.
        /// </summary>
        public static string OpenCardScannerDialogNotNow {
            get {
                return ResourceManager.GetString("OpenCardScannerDialogNotNow", resourceCulture);
            }
        }

        /// <summary>
        /// Returned exactly as stored.
        /// </summary>
        public static string OpenCardScannerDialogText {
            get {
                return ResourceManager.GetString("OpenCardScannerDialogText", resourceCulture);
            }
        }

        /// <summary>
        /// Last OpenCardScannerDialog key.
        /// </summary>
        public static string OpenCardScannerDialogTitle {
            get {
                return ResourceManager.GetString("OpenCardScannerDialogTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Single lookup per access.
        /// </summary>
        public static string OpenGalleryCommandTitle {
            get {
                return ResourceManager.GetString("OpenGalleryCommandTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched fresh each time.
        /// </summary>
        public static string OpenGeoLocationSettingsDialog {
            get {
                return ResourceManager.GetString("OpenGeoLocationSettingsDialog", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the field label above.
        /// </summary>
        public static string OpenOnlineMeetingButtonLabel {
            get {
                return ResourceManager.GetString("OpenOnlineMeetingButtonLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Language follows resourceCulture when read.
        /// </summary>
        public static string OpenPendingFileGeneralErrorText {
            get {
                return ResourceManager.GetString("OpenPendingFileGeneralErrorText", resourceCulture);
            }
        }

        /// <summary>
        /// Key literal must match the resx entry name.
        /// </summary>
        public static string OpportunityCurrencyMissmatch {
            get {
                return ResourceManager.GetString("OpportunityCurrencyMissmatch", resourceCulture);
            }
        }

        /// <summary>
        /// First of the OpportunityPosition keys; each resolves separately.
        /// </summary>
        public static string OpportunityPositionEditApplyCaption {
            get {
                return ResourceManager.GetString("OpportunityPositionEditApplyCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern; only the key differs.
        /// </summary>
        public static string OpportunityPositionListDefaultCaption {
            get {
                return ResourceManager.GetString("OpportunityPositionListDefaultCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Returned exactly as stored; adding any amount is left to the caller.
        /// </summary>
        public static string OpportunityPositionListSum {
            get {
                return ResourceManager.GetString("OpportunityPositionListSum", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the group command title below.
        /// </summary>
        public static string OpportunityPositionNewCommandTitle {
            get {
                return ResourceManager.GetString("OpportunityPositionNewCommandTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the plain new command title.
        /// </summary>
        public static string OpportunityPositionNewGroupCommandTitle {
            get {
                return ResourceManager.GetString("OpportunityPositionNewGroupCommandTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the hour unit below.
        /// </summary>
        public static string OpportunityPositionQuantityUnitDay {
            get {
                return ResourceManager.GetString("OpportunityPositionQuantityUnitDay", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the day unit above.
        /// </summary>
        public static string OpportunityPositionQuantityUnitHour {
            get {
                return ResourceManager.GetString("OpportunityPositionQuantityUnitHour", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched anew on each read.
        /// </summary>
        public static string OpportunityProductSearchPlaceholder {
            get {
                return ResourceManager.GetString("OpportunityProductSearchPlaceholder", resourceCulture);
            }
        }

        /// <summary>
        /// Read-only static backed by this key.
        /// </summary>
        public static string PageLoadingIndicatorCaption {
            get {
                return ResourceManager.GetString("PageLoadingIndicatorCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the dialog title below.
        /// </summary>
        public static string ParentsWidgetAddNewParent {
            get {
                return ResourceManager.GetString("ParentsWidgetAddNewParent", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern as the add entry.
        /// </summary>
        public static string ParentsWidgetDialogTitle {
            get {
                return ResourceManager.GetString("ParentsWidgetDialogTitle", resourceCulture);
            }
        }

        /// <summary>
        /// First of the ParticipantStatus keys; each resolves alone.
        /// </summary>
        public static string ParticipantStatusNo {
            get {
                return ResourceManager.GetString("ParticipantStatusNo", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the other status entries.
        /// </summary>
        public static string ParticipantStatusOpen {
            get {
                return ResourceManager.GetString("ParticipantStatusOpen", resourceCulture);
            }
        }

        /// <summary>
        /// One lookup per access.
        /// </summary>
        public static string ParticipantStatusOrganizer {
            get {
                return ResourceManager.GetString("ParticipantStatusOrganizer", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched fresh each time.
        /// </summary>
        public static string ParticipantStatusTentative {
            get {
                return ResourceManager.GetString("ParticipantStatusTentative", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern; only the key differs.
        /// </summary>
        public static string ParticipantStatusUninvited {
            get {
                return ResourceManager.GetString("ParticipantStatusUninvited", resourceCulture);
            }
        }

        /// <summary>
        /// Language follows resourceCulture at read time.
        /// </summary>
        public static string ParticipantStatusUnknown {
            get {
                return ResourceManager.GetString("ParticipantStatusUnknown", resourceCulture);
            }
        }

        /// <summary>
        /// Last ParticipantStatus key.
        /// </summary>
        public static string ParticipantStatusYes {
            get {
                return ResourceManager.GetString("ParticipantStatusYes", resourceCulture);
            }
        }

        /// <summary>
        /// First of the PhoneCallStatus keys.
        /// </summary>
        public static string PhoneCallStatusAnswered {
            get {
                return ResourceManager.GetString("PhoneCallStatusAnswered", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the other call statuses.
        /// </summary>
        public static string PhoneCallStatusCalledNumber {
            get {
                return ResourceManager.GetString("PhoneCallStatusCalledNumber", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched anew on each read.
        /// </summary>
        public static string PhoneCallStatusCompleted {
            get {
                return ResourceManager.GetString("PhoneCallStatusCompleted", resourceCulture);
            }
        }

        /// <summary>
        /// Key literal must match the resx entry name.
        /// </summary>
        public static string PhoneCallStatusMissed {
            get {
                return ResourceManager.GetString("PhoneCallStatusMissed", resourceCulture);
            }
        }

        /// <summary>
        /// Last PhoneCallStatus key.
        /// </summary>
        public static string PhoneCallStatusPending {
            get {
                return ResourceManager.GetString("PhoneCallStatusPending", resourceCulture);
            }
        }

        /// <summary>
        /// First of the QrCodeLoginPage keys.
        /// </summary>
        public static string QrCodeLoginPageScanQrCodeButtonCaption {
            get {
                return ResourceManager.GetString("QrCodeLoginPageScanQrCodeButtonCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the description below.
        /// </summary>
        public static string QrCodeLoginPageStepsCaption {
            get {
                return ResourceManager.GetString("QrCodeLoginPageStepsCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as the steps caption.
        /// </summary>
        public static string QrCodeLoginPageStepsDescription {
            get {
                return ResourceManager.GetString("QrCodeLoginPageStepsDescription", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from the unfavorize entry below.
        /// </summary>
        public static string RadialMenuFavorize {
            get {
                return ResourceManager.GetString("RadialMenuFavorize", resourceCulture);
            }
        }

        /// <summary>
        /// Same lookup pattern as the favorize entry; the alphabetical run of keys ends here.
        /// </summary>
        public static string RadialMenuUnfavorize {
            get {
                return ResourceManager.GetString("RadialMenuUnfavorize", resourceCulture);
            }
        }

        /// <summary>
        /// Placed out of alphabetical order; that has no effect, since each getter looks up by its
        /// own key.
        /// </summary>
        public static string UploadingBusinessCard {
            get {
                return ResourceManager.GetString("UploadingBusinessCard", resourceCulture);
            }
        }

        /// <summary>
        /// Same pattern as every other getter: a single GetString call with this literal.
        /// </summary>
        public static string XbusinessError {
            get {
                return ResourceManager.GetString("XbusinessError", resourceCulture);
            }
        }

        /// <summary>
        /// First of the SettingsAddressBookImport keys.
        /// </summary>
        public static string SettingsAddressBookImportButtonText {
            get {
                return ResourceManager.GetString("SettingsAddressBookImportButtonText", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from the button text above.
        /// </summary>
        public static string SettingsAddressBookImportSectionCaption {
            get {
                return ResourceManager.GetString("SettingsAddressBookImportSectionCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Fetched anew on each read.
        /// </summary>
        public static string SettingsAddressBookImportSectionExplanation {
            get {
                return ResourceManager.GetString("SettingsAddressBookImportSectionExplanation", resourceCulture);
            }
        }

        /// <summary>
        /// Returned exactly as stored for the current culture.
        /// </summary>
        public static string SettingsAddressBookImportUploadInProgressText {
            get {
                return ResourceManager.GetString("SettingsAddressBookImportUploadInProgressText", resourceCulture);
            }
        }

        /// <summary>
        /// Last entry; like every getter here it reads its text fresh through resourceCulture each
        /// time.
        /// </summary>
        public static string SettingsOnlineHelpButtonCaption {
            get {
                return ResourceManager.GetString("SettingsOnlineHelpButtonCaption", resourceCulture);
            }
        }
    }
}
