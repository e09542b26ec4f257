using System;

using LorleRix.DomainEntity.Dossier;

using LorleRix.Backend.Server;
using DorvaLin.Core.Base.Setting.Server.Property;

namespace DorvaLin.Core.Base.Setting.Server
{
    [PropertyBasedServerSettings(ObjectTypeName = "ITDTIME")]
    public class TimeRecordingSettingsObject
    {
        /// <summary>
        /// Time in hours in which time records should not be possible.
        /// </summary>
        [ServerProperty("HOURSFORFUTURE", "TimeRecording", Backend = XrmBackend.Gw)]
        public decimal AllowedHoursInFuture { get; set; }

        /// <summary>
        /// Rundungsminuten für Aufwände mit Zeitspanne.
        /// </summary>
        [ServerProperty("granularityreal", "TimeRecording", Backend = XrmBackend.Gw)]
        public int RealTimeGranularityMinutes { get; set; } = 15;

        /// <summary>
        /// Rundungsminuten für Aufwände mit Wertzeit.
        /// </summary>
        [ServerProperty("granularityWert", "TimeRecording", Backend = XrmBackend.Gw)]
        public int ChargeTimeGranularityMinutes { get; set; } = 15;

        /// <summary>
        /// Time in days in which time records should be possible.
        /// </summary>
        [ServerProperty("daysforpast", "TimeRecording", Backend = XrmBackend.Gw)]
        public int AllowedDaysInPastCreate { get; set; } = int.MaxValue;

        /// <summary>
        /// Time in days the user can change or delete his time records.
        /// </summary>
        [ServerProperty("daysforchangespast", "TimeRecording", Backend = XrmBackend.Gw)]
        public int AllowedDaysInPastEdit { get; set; } = int.MaxValue;

        /// <summary>
        /// User-Specific if the user is listed this setting applies.
        /// </summary>
        [ServerProperty("timeusers", "TimeRecording", Backend = XrmBackend.Gw)]
        public SettingSeparatedValueSet ExceptFromTimeBoundaryUsers { get; } = new SettingSeparatedValueSet(',', null, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The wildcard is at the start of the group here, not at the end.
        /// </summary>
        [ServerProperty("%/Projectmanagement", "AUFWANDLIST", Backend = XrmBackend.Gw)]
        public SettingDictionary<bool> IsChargeTimeRelevantForBooking { get; } = new SettingDictionary<bool>();

        [ServerProperty("TimeOption", "HolidayTimeType", Backend = XrmBackend.Gw)]
        public string TypeForHoliday { get; set; } = "";
    }
}
