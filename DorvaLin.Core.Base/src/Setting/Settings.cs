/*
 * Declares the app's user preferences as typed ISetting properties. Each one is built once per
 * Settings instance by ASessionSetting or AGlobalSetting with a storage key string, and some get a
 * fallback through WithDefault. The constructor only passes the storage provider and session to
 * SettingContainerBase. C# runs these property initializers before the base constructor, so every
 * setting object already exists when base code starts.
 */
using System.Collections.Generic;
using System.Linq;

using LorleRix.DomainEntity;

using DorvaLin.Core.Base.Setting.Value;

namespace DorvaLin.Core.Base.Setting
{
    /// <summary>
    /// Instance initializers cannot reference this, so ASessionSetting and AGlobalSetting, used in
    /// every initializer below, must be static members reachable from this class.
    /// </summary>
    public class Settings : SettingContainerBase, ISettings
    {
        /// <summary>
        /// Every preference here except AutoSendCrashReports is declared as a session setting, so
        /// its stored value is separate for each session.
        /// </summary>
        public ISetting<bool> OfflineEnabled { get; } = ASessionSetting<bool>("OfflineEnabled");

        /// <summary>
        /// Declared with AGlobalSetting, not as a session setting. With nothing stored, readers get
        /// a UserObject whose IsNull is true rather than a null reference.
        /// </summary>
        public ISetting<UserObject> OfflineOwnerUser { get; } = AGlobalSetting<UserObject>("OfflineOwnerUser").WithDefault(new UserObject() { IsNull = true });

        public ISetting<bool> DossierOfflineSyncEnabled { get; } = ASessionSetting<bool>("DossierOfflineSyncEnabled");

        public ISetting<IList<ObjectTypeName>> DossierOfflineSyncTypes { get; } = ASessionSetting<IList<ObjectTypeName>>("DossierOfflineSyncTypes");

        /// <summary>
        /// The storage key is the string argument, not the property name: this property reads and
        /// writes "AllowSyncViaMobileNetwork". Changing that string changes which stored entry is
        /// used. StartApp, CalendarRecordTypeFilterSettings and UserSetDefaultImageQuality also use
        /// keys that differ from their names.
        /// </summary>
        public ISetting<bool> MobileSyncEnabled { get; } = ASessionSetting<bool>("AllowSyncViaMobileNetwork");

        /// <summary>
        /// When nothing is stored, only the appointment section is marked active, and its
        /// SubOptions dictionary starts empty.
        /// </summary>
        public ISetting<Dictionary<ObjectTypeName, CockpitSectionSetting>> CockpitSectionsVisibility { get; } =
            ASessionSetting<Dictionary<ObjectTypeName, CockpitSectionSetting>>("MobileCockpitSections").WithDefault(CockpitSectionSettingsDefaultValue);

        /// <summary>
        /// This static default is declared after the instance initializer that reads it; static
        /// initializers run before any instance is built, so the reference is already set.
        /// </summary>
        private static Dictionary<ObjectTypeName, CockpitSectionSetting> CockpitSectionSettingsDefaultValue { get; } =
            new() { { new ObjectTypeName("APPOINTMENT"), new() { IsActive = true } } };

        public ISetting<string> StartApp { get; } = ASessionSetting<string>("StartInApp");

        public ISetting<bool> AutoCreatePhoneCallEnabled { get; } = ASessionSetting<bool>("AutoCreatePhoneCalls");

        /// <summary>
        /// No WithDefault is given here or for the time-record filter below, unlike the
        /// public-holiday flags, which default to true.
        /// </summary>
        public ISetting<IReadOnlyCollection<ObjectTypeName>> CalendarRecordTypeFilterSettings { get; } =
            ASessionSetting<IReadOnlyCollection<ObjectTypeName>>("CalendarObjectTypes");

        public ISetting<bool> CalendarRecordTypeShowPublicHolidays { get; } =
            ASessionSetting<bool>("CalendarShowPublicHolidays").WithDefault(true);

        public ISetting<IReadOnlyCollection<ObjectTypeName>> TimeRecordCalendarRecordTypeFilterSettings { get; } =
            ASessionSetting<IReadOnlyCollection<ObjectTypeName>>("TimeRecordCalendarObjectTypes");

        public ISetting<bool> TimeRecordCalendarRecordTypeShowPublicHolidays { get; } =
            ASessionSetting<bool>("TimeRecordCalendarShowPublicHolidays").WithDefault(true);

        public ISetting<ImageQualityType> UserSetDefaultImageQuality { get; } =
            ASessionSetting<ImageQualityType>("ImageUploadQuality").WithDefault(ImageQualityType.Original);

        public ISetting<bool> PreferCompatibleImageFormatsFromGallery { get; } =
            ASessionSetting<bool>("PreferCompatibleImageFormatsFromGallery").WithDefault(true);

        public ISetting<OpportunityPositionCreationOption> OpportunityPositionCreation { get; } =
            ASessionSetting<OpportunityPositionCreationOption>("OpportunityPositionOrGroupCreationOptions").WithDefault(OpportunityPositionCreationOption.All);

        public ISetting<GUID> AddressImportGuid { get; } =
            ASessionSetting<GUID>("AddressImportGuid");

        /// <summary>
        /// FollowDeviceLanguage defaults to true and LanguageOverride to an empty string rather
        /// than null, so an unset override is a string with no characters.
        /// </summary>
        public ISetting<bool> FollowDeviceLanguage { get; } = ASessionSetting<bool>("FollowDeviceLanguage").WithDefault(true);

        public ISetting<string> LanguageOverride { get; } = ASessionSetting<string>("LanguageOverride").WithDefault(string.Empty);

        /// <summary>
        /// This is a global setting rather than a session setting, so one value applies across all
        /// sessions.
        /// </summary>
        public ISetting<bool> AutoSendCrashReports { get; } =
            AGlobalSetting<bool>("AutoSendCrashReports").WithDefault(false);

        public ISetting<string> DefaultMapAppId { get; } = ASessionSetting<string>("DefaultMapAppId").WithDefault(string.Empty);

        public ISetting<string> DefaultPhoneAppId { get; } = ASessionSetting<string>("DefaultPhoneAppId").WithDefault(string.Empty);

        public ISetting<bool> AutologinEnabled { get; } = ASessionSetting<bool>("AutologinEnabled").WithDefault(false);

        public ISetting<bool> FingerprintLoginEnabled { get; } = ASessionSetting<bool>("FingerprintLoginEnabled").WithDefault(false);

        /// <summary>
        /// Also declared with AGlobalSetting, like OfflineOwnerUser and AutoSendCrashReports, so it
        /// is not kept per session. With nothing stored, it reads as an empty string.
        /// </summary>
        public ISetting<string> OcrServiceUrl { get; } = AGlobalSetting<string>("OcrServiceUrl").WithDefault(string.Empty);

        /// <summary>
        /// The body does nothing of its own, because the setting objects above are already built
        /// when the base constructor receives the provider and session.
        /// </summary>
        public Settings(ISettingStorageProvider settingStorageProvider, Session.ISession session)
            : base(settingStorageProvider, session)
        {
        }
    }
}
