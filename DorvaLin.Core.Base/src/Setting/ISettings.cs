using System.Collections.Generic;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Setting.Value;

namespace DorvaLin.Core.Base.Setting
{
    /// <summary>
    /// User-chosen settings, apart from those in IServerSettings.
    /// </summary>
    public interface ISettings
    {
        /// <summary>
        /// True, if offline mode should be enabled, otherwise false.
        /// </summary>
        ISetting<bool> OfflineEnabled { get; }

        /// <summary>
        /// The user who switched offline mode on (an IsNull user object if nobody did); one for all users of the device.
        /// </summary>
        ISetting<UserObject> OfflineOwnerUser { get; }

        /// <summary>
        /// True, if synchronizing dossiers during db sync is enabled
        /// </summary>
        ISetting<bool> DossierOfflineSyncEnabled { get; }

        /// <summary>
        /// Contains the types of dossier which should be synced during offline sync, when enabled
        /// </summary>
        ISetting<IList<ObjectTypeName>> DossierOfflineSyncTypes { get; }

        /// <summary>
        /// Gets a value indicating whether the user wants to sync mobile data by default.
        /// After a user has gone offline this indicates, whether the data should be synced back to the server when going online again.
        /// </summary>
        ISetting<bool> MobileSyncEnabled { get; }

        /// <summary>
        /// Per object type, how each section of the cockpit is shown.
        /// </summary>
        ISetting<Dictionary<ObjectTypeName, CockpitSectionSetting>> CockpitSectionsVisibility { get; }

        /// <summary>
        /// The controller method name (without "Controller" suffix), that should be presented. Might be outdated; therefore, we have to
        /// verify its validity before using it.
        /// </summary>
        ISetting<string> StartApp { get; }

        /// <summary>
        /// Gets or sets value to control the AutoCreatePhone behavior
        /// </summary>
        ISetting<bool> AutoCreatePhoneCallEnabled { get; }

        /// <summary>
        /// Separate filters are kept for the calendar and for the time recording calendar.
        /// </summary>
        ISetting<IReadOnlyCollection<ObjectTypeName>> CalendarRecordTypeFilterSettings { get; }

        ISetting<bool> CalendarRecordTypeShowPublicHolidays { get; }

        ISetting<IReadOnlyCollection<ObjectTypeName>> TimeRecordCalendarRecordTypeFilterSettings { get; }

        ISetting<bool> TimeRecordCalendarRecordTypeShowPublicHolidays { get; }

        ISetting<ImageQualityType> UserSetDefaultImageQuality { get; }

        ISetting<bool> PreferCompatibleImageFormatsFromGallery { get; }

        /// <summary>
        /// This is a flags value, so the options can be combined; All equals 7.
        /// </summary>
        ISetting<OpportunityPositionCreationOption> OpportunityPositionCreation { get; }

        ISetting<GUID> AddressImportGuid { get; }

        /// <summary>
        /// When true, LanguageOverride is expected to be ignored.
        /// </summary>
        ISetting<bool> FollowDeviceLanguage { get; }

        ISetting<string> LanguageOverride { get; }

        ISetting<bool> AutoSendCrashReports { get; }

        ISetting<string> DefaultMapAppId { get; }

        ISetting<string> DefaultPhoneAppId { get; }

        /// <summary>
        /// Read by the older login flow (LoginViewModel, ApplicationInitializer).
        /// </summary>
        ISetting<bool> AutologinEnabled { get; }

        ISetting<bool> FingerprintLoginEnabled { get; }

        /// <summary>
        /// The address of the business card recognition (OCR) service; empty for its usual one.
        /// </summary>
        ISetting<string> OcrServiceUrl { get; }
    }
}
