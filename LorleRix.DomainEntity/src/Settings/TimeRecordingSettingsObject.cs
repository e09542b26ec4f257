/*
 * Time-recording limits and options for ITDTIME, mapped to server properties, with defaults for
 * values that are not set.
 */
using System;
using System.Collections.Generic;
using LorleRix.DomainEntity.Settings.SettingTypes;

namespace LorleRix.DomainEntity.Settings
{
    [PropertyBasedServerSettings(ObjectTypeName = "ITDTIME")]
    public class TimeRecordingSettingsObject
    {
        [ServerProperty("granularityreal", "TimeRecording")]
        public int RealTimeGranularityMinutes { get; set; } = 15;

        [ServerProperty("granularityWert", "TimeRecording")]
        public int ChargeTimeGranularityMinutes { get; set; } = 15;
		
        /// <summary>
        /// Both day limits default to int.MaxValue.
        /// </summary>
        [ServerProperty("daysforpast", "TimeRecording")]
        public int AllowedDaysInPastCreate { get; set; } = int.MaxValue;

        [ServerProperty("daysforchangespast", "TimeRecording")]
        public int AllowedDaysInPastEdit { get; set; } = int.MaxValue;

        [ServerProperty("HOURSFORFUTURE", "TimeRecording")]
        public int AllowedHoursInFuture { get; set; }

        /// <summary>
        /// Has no ServerProperty attribute, so it has no server key and keeps 24 unless set in
        /// code.
        /// </summary>
        public int AllowedDurationHours { get; set; } = 24;

        [ServerProperty("TimeOption", "HolidayTimeType")]
        public string TypeForHoliday { get; set; } = "";

        /// <summary>
        /// Get-only, so it is filled key by key through AddValue, with each value converted to
        /// bool.
        /// </summary>
        [ServerProperty("%/Projectmanagement", "AUFWANDLIST")]
        public SettingDictionary<bool> IsChargeTimeRelevantForBooking { get; } = new SettingDictionary<bool>();

        [ServerProperty("timeusers", "TimeRecording")]
        public string ExceptFromTimeBoundaryUsernamesString { get; set; } = "";

        /// <summary>
        /// Builds a new set on every read by splitting on commas without trimming. The default
        /// empty string gives a set holding one empty entry, and a null string throws.
        /// </summary>
        public ISet<string> ExceptFromTimeBoundaryUsernames => new HashSet<string>(ExceptFromTimeBoundaryUsernamesString.Split(','));
    }
}
