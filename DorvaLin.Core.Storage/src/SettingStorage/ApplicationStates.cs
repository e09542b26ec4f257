/*
 * Exposes application state as settings with fixed ids. Every getter builds a new setting object
 * whose reads and writes go straight to setting storage, so this class itself holds no values.
 * Settings built with ASetting share one key across all users.
 */
using System;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Setting.Value;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.SettingStorage
{
    public class ApplicationStates : IApplicationStates
    {
        public ISetting<long> LastSyncedTimestamp => SettingConstructor.ASetting<long>("TriggerSync_LastSyncedTimestamp").WithDefault(0);
        public ISetting<string> FileImportPath => SettingConstructor.ASetting<string>("pathtoimportfile").WithDefault(String.Empty);
        public ISetting<FileOpeningParameters> FileImportParameters => SettingConstructor.ASetting<FileOpeningParameters>("FileImportParameters").WithDefault(new FileOpeningParameters());
		/// <summary>
		/// No default is set, so the fallback passed to storage is default(bool), which is false;
		/// UseSyncFrameworkStorage, FingerprintGoingIntoBackgroundTimestamp and
		/// MetadataCachingEnabled likewise fall back to false or 0.
		/// </summary>
		public ISetting<bool> FileOpeningError => SettingConstructor.ASetting<bool>("FileOpeningError");
		/// <summary>
		/// User-specific settings put the login id in front of the key, so reading this one,
		/// MetadataCachingEnabled or the dossier types before login throws
		/// SessionNotInitializedException.
		/// </summary>
		public ISetting<string> Language => SettingConstructor.AUserSpecificSetting<string>("UiCulture").WithDefault("en");
        public ISetting<bool> UseSyncFrameworkStorage => SettingConstructor.ASetting<bool>("UseSyncFrameworkStorage");
        public ISetting<long> FingerprintGoingIntoBackgroundTimestamp => SettingConstructor.ASetting<long>("FingerprintGoingIntoBackgroundTimestamp");
        public ISetting<bool> MetadataCachingEnabled => SettingConstructor.AUserSpecificSetting<bool>("MetadataCachingEnabled");
        public ISetting<DossierType> CompanyDossierType => SettingConstructor.AUserSpecificSetting<DossierType>("CompanyDossierType").WithDefault(DossierType.Company);
        public ISetting<DossierType> ContactPersonDossierType => SettingConstructor.AUserSpecificSetting<DossierType>("ContactPersonDossierType").WithDefault(DossierType.ContactPerson);
    }
}
