/*
 * Keeps, as settings, whether crash reports are always sent and the list of approved crash
 * reports.
 */
using System.Collections.Generic;
using DorvaLin.Core.Storage.SettingStorage;

namespace DorvaLin.Core.DSL.ViewModel.Service.CrashReporting
{
    public interface ICrashReportingInformation
    {
        Setting<bool> AlwaysSendCrashReportSetting { get; }
        Setting<IEnumerable<string>> ApprovedCrashReports { get; }
    }
}
