/*
 * Groups the app's persistent state as typed settings, each bound to a storage key. Global
 * settings go to the provider's global storage and session settings to the current session's
 * storage. Each property is built once by a field initializer, but the storage behind it is looked
 * up again on each read and write. Values therefore follow whichever provider and session the base
 * class last received. A setting without WithDefault reads as its type's default when nothing is
 * stored.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Session;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Base.Setting
{
    public class ApplicationStates : SettingContainerBase, IApplicationStates
    {
        public ISetting<string> LastUsedLanguage { get; } = AGlobalSetting<string>("LastUsedLanguage");

        public ISetting<string> Language { get; } = ASessionSetting<string>("Language");
        /// <summary>
        /// Stored under "LastSyncTimestamp", not the property name; renaming the property is
        /// harmless, but changing the key string leaves earlier stored values unread.
        /// </summary>
        public ISetting<long> LastSyncedTimestamp { get; } = ASessionSetting<long>("LastSyncTimestamp").WithDefault(0);
        public ISetting<bool> MetadataCachingEnabled { get; } = ASessionSetting<bool>("MetadataCachingEnabled");
        /// <summary>
        /// Not a string, number, bool or int-based enum, so it is kept as a JSON string and read
        /// back through deserialization.
        /// </summary>
        public ISetting<SyncOperationSummary> SyncSummary { get; } = ASessionSetting<SyncOperationSummary>("SyncSummary");
        public ISetting<bool> UseSyncFrameworkStorage { get; } = ASessionSetting<bool>("SyncFrameworkEnabled");
        public ISetting<long> FingerprintGoingIntoBackgroundTimestamp { get; } = AGlobalSetting<long>("FingerprintGoingIntoBackgroundTimestamp");
        public ISetting<string> LastAddressImportInfo { get; } = ASessionSetting<string>("LastAddressImportSummary").WithDefault(string.Empty);
        /// <summary>
        /// Stored as an int when the enum's underlying type is int; otherwise it goes through JSON
        /// like other complex types.
        /// </summary>
        public ISetting<DossierType> CompanyDossierType { get; } = ASessionSetting<DossierType>("CompanyDossierType").WithDefault(DossierType.AddressCompany);
        public ISetting<DossierType> ContactPersonDossierType { get; } = ASessionSetting<DossierType>("ContactPersonDossierType").WithDefault(DossierType.AddressContact);
        public ISetting<string> LastDesktopShortcutConfigurationTag { get; } = AGlobalSetting<string>("DesktopShortcutsEtag").WithDefault("");
        public ISetting<string> RenderedWatchContentAppsEtag { get; } = AGlobalSetting<string>("WatchContentAppsEtag").WithDefault(string.Empty);
        public ISetting<long> CallerIdentificationInfoUpdatedTimestamp { get; } = AGlobalSetting<long>("CallerIdContentTimestamp").WithDefault(0);
        public ISetting<string> CustomHtmlEditorEtag { get; } = ASessionSetting<string>("CustomHtmlEditorEtag").WithDefault(null);
        public ISetting<int> FailedVerificationAttempts { get; } = ASessionSetting<int>("FailedVerificationAttempts").WithDefault(0);
        public ISetting<long> VerificationLockoutTimestamp { get; } = ASessionSetting<long>("VerificationLockoutTime").WithDefault(0);
        /// <summary>
        /// Kept as JSON; with no default, a key the storage yields as null reads back as null
        /// rather than an empty dictionary.
        /// </summary>
        public ISetting<Dictionary<string, string>> TrustedWebViewCertificates { get; } = ASessionSetting<Dictionary<string, string>>("TrustedWebViewCertificates");
        public ISetting<int> OAuthUpgradeSkipCount { get; } = ASessionSetting<int>("OAuthUpgradeSkipCount").WithDefault(0);
        public ISetting<bool> WebContentInspectionEnabled { get; } = ASessionSetting<bool>("WebContentInspection").WithDefault(false);

        public ApplicationStates(ISettingStorageProvider settingStorageProvider, ISession session)
            : base(settingStorageProvider, session)
        {
            //Nothing to do
        }
    }
}
