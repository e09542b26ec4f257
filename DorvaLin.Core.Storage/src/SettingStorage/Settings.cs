/*
 * Declares the user-facing settings, each with its storage id and default. Some are shared by all
 * users and some are scoped per login. Properties with an initializer keep one setting instance,
 * so handlers attached to their SettingValueChanged stay attached. Expression-bodied properties
 * return a new instance on every access. Even a kept user-specific instance builds its key prefix
 * on each read, so it still follows the current login.
 */
using System.Collections.Generic;
using VelreRa.Logging;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Setting.Value;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.SettingStorage
{
    public class Settings : ISettings
    {
        /// <summary>
        /// Global on purpose: GetOfflineOwner compares this single owner with the per-login
        /// OfflineEnabled flag.
        /// </summary>
        public ISetting<UserObject> OfflineOwnerUser { get; } = SettingConstructor.ASetting<UserObject>("offlineowneruser").WithDefault(new UserObject(){ IsNull = true });

        public ISetting<bool> OfflineEnabled => SettingConstructor.AUserSpecificSetting<bool>("offline");
        public ISetting<bool> MobileSyncEnabled => SettingConstructor.AUserSpecificSetting<bool>("mobilesync");
        public ISetting<bool> AutologinEnabled => SettingConstructor.AUserSpecificSetting<bool>("autologin");
        public ISetting<string> StartApp { get; } = SettingConstructor.ASetting<string>("startapp").WithDefault("dorvalin.cockpit");
        public ISetting<Dictionary<ObjectTypeName, CockpitSectionSetting>> CockpitSectionsVisibility => SettingConstructor.ASetting<Dictionary<ObjectTypeName, CockpitSectionSetting>>("objecttypesoncockpit").WithDefault(CockpitSectionSettingsDefaultValue);
        /// <summary>
        /// Used only as the fallback value; reads return a deserialized copy, so this shared
        /// dictionary is not handed to callers.
        /// </summary>
        private static Dictionary<ObjectTypeName, CockpitSectionSetting> CockpitSectionSettingsDefaultValue { get; } = new Dictionary<ObjectTypeName, CockpitSectionSetting>
        {
            {new ObjectTypeName("APPOINTMENT"), new CockpitSectionSetting{ IsActive = true }}
        };

        public ISetting<bool> FingerprintLoginEnabled { get; } = SettingConstructor.ASetting<bool>("fingerprint");
        public ISetting<bool> AutoCreatePhoneCallEnabled => SettingConstructor.AUserSpecificSetting<bool>("autoCreatePhoneCall");
        public ISetting<IList<ObjectTypeName>> CalendarRecordTypeFilterSettings => SettingConstructor.AUserSpecificSetting<IList<ObjectTypeName>>("calendarRecordTypeFilter");
        public ISetting<ImageQualityType> UserSetDefaultImageQuality { get; } = SettingConstructor.AUserSpecificSetting<ImageQualityType>("imageQualityValue").WithDefault(ImageQualityType.User);
        public ISetting<OpportunityPositionCreationOption> OpportunityPositionCreation { get; } = SettingConstructor.AUserSpecificSetting<OpportunityPositionCreationOption>("opportunityPositionCreation").WithDefault(OpportunityPositionCreationOption.NoProposePositionCreation);

        /// <summary>
        /// Returns false instead of throwing when the session has no login data, because
        /// OfflineEnabled is user-specific.
        /// </summary>
        public bool OfflineEnabledAndLoggedIn => GetOfflineWithSessionErrorHandling();

        private bool GetOfflineWithSessionErrorHandling()
        {
            try
            {
                return OfflineEnabled.Value;
            }
            catch (SessionNotInitializedException)
            {
                LogManager.Get<Settings>().Warn("Session not initialized properly. Fallback to offline enabled = false");

                return false;
            }
        }
    }
}
