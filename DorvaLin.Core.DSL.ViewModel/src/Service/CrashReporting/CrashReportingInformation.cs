/*
 * Holds two crash-reporting settings backed by the injected setting storage: a string collection
 * of approved crash reports that defaults to an empty list, and an always-send flag that defaults
 * to false.
 */
using System.Collections.Generic;
using DorvaLin.Core.Storage.SettingStorage;

namespace DorvaLin.Core.DSL.ViewModel.Service.CrashReporting
{
    public class CrashReportingInformation : ICrashReportingInformation
    {
        /// <summary>
        /// Each setting ID is this prefix plus the property name, e.g.
        /// CrashReporting_AlwaysSendCrashReportSetting, so renaming a property changes its storage
        /// key.
        /// </summary>
        private const string KEY_PREFIX = "CrashReporting_";

        public CrashReportingInformation(ISettingStorage settingStorage)
        {
            ApprovedCrashReports = new Setting<IEnumerable<string>>(settingStorage)
                .WithId(KEY_PREFIX + nameof(ApprovedCrashReports))
                .WithDefault(new List<string>());

            AlwaysSendCrashReportSetting = new Setting<bool>(settingStorage)
                .WithId(KEY_PREFIX + nameof(AlwaysSendCrashReportSetting))
                .WithDefault(false);
        }

        public Setting<IEnumerable<string>> ApprovedCrashReports { get; }

        public Setting<bool> AlwaysSendCrashReportSetting { get; }
    }
}
