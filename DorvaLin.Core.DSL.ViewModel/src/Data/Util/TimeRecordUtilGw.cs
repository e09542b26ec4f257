/*
 * Checks a time record's start and end against the limits in the session's time-recording
 * settings. It returns a validity flag and, when the record is invalid, a formatted message. The
 * checks run in a fixed order: missing settings, or a user on the exception list, means the record
 * is valid; next the start is tested against the allowed days in the past, using the create or the
 * edit limit; last the end is tested against the allowed hours in the future. The first failing
 * check decides the message.
 */
using VelreRa.Util;
using System;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting.Server;

namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    public static class TimeRecordUtilGw
    {
        /// <summary>
        /// A past-days setting equal to int.MaxValue turns the past check off. The check also keeps
        /// AddDays from being called with that many days, which would be out of range and throw.
        /// </summary>
        private const int PAST_ALWAYS_ALLOWED = Int32.MaxValue;
        public static (bool Valid, string ErrorMessage) CalculateValidity(IDateTimeInfoProvider dateTimeInfoProvider, ISession session, DateTime? startDate, DateTime? endDate, bool newlyCreatedRecord)
        {
            TimeRecordingSettingsObject timeRecordingSettings = session.Settings.TimeRecording;

            if (timeRecordingSettings == null)
            {
                return (true, default(string));
            }

            if (IsUserExcludedFromTimeBoundary(timeRecordingSettings, session.Owner))
            {
                return (true, default(string));
            }

            if (IsTooFarInPast(dateTimeInfoProvider, timeRecordingSettings, startDate, newlyCreatedRecord))
            {
                return (false, string.Format(Strings.TimeRecordIsTooFarInThePastErrorMessage, newlyCreatedRecord ? timeRecordingSettings.AllowedDaysInPastCreate : timeRecordingSettings.AllowedDaysInPastEdit));
            }

            if (IsTooFarInFuture(dateTimeInfoProvider, timeRecordingSettings, endDate))
            {
                return (false, string.Format(Strings.TimeRecordIsTooFarInTheFutureErrorMessage, timeRecordingSettings.AllowedHoursInFuture));
            }

            return (true, default(string));
        }


        private static bool IsUserExcludedFromTimeBoundary(TimeRecordingSettingsObject timeRecordingSettings, ISessionOwner sessionOwner)
        {
            // A user is excluded when the list holds either the owner's GUID in hexadecimal form
            // or the owner's display name.
            return timeRecordingSettings.ExceptFromTimeBoundaryUsers.ContainsValue(sessionOwner.Guid.AsHexadecimal) ||
                   timeRecordingSettings.ExceptFromTimeBoundaryUsers.ContainsValue(sessionOwner.DisplayName);
        }


        private static bool IsTooFarInPast(IDateTimeInfoProvider dateTimeInfoProvider, TimeRecordingSettingsObject timeRecordingSettings, DateTime? startDate, bool newlyCreatedRecord)
        {
            // A missing start, or one at or after now, is never too far in the past.
            if (!startDate.HasValue || startDate.Value >= dateTimeInfoProvider.Now)
            {
                return false;
            }

            int allowedDaysInPast = newlyCreatedRecord ? timeRecordingSettings.AllowedDaysInPastCreate : timeRecordingSettings.AllowedDaysInPastEdit;

            if (allowedDaysInPast == PAST_ALWAYS_ALLOWED)
            {
                return false;
            }

            // The limit is midnight at the start of the day allowedDaysInPast days before now, so
            // whole days count. With 2 days allowed and now on day D at 15:00, a start at D-2
            // 00:00 passes and one at D-3 23:59 fails.
            return startDate < dateTimeInfoProvider.Now.AddDays(-allowedDaysInPast).Date;
        }


        private static bool IsTooFarInFuture(IDateTimeInfoProvider dateTimeInfoProvider, TimeRecordingSettingsObject timeRecordingSettings, DateTime? endDate)
        {
            if (!endDate.HasValue || endDate.Value <= dateTimeInfoProvider.Now)
            {
                return false;
            }

            // The gap is measured in hours from now and cast to decimal for the comparison with
            // the setting. The comparison is strict: with 8 hours allowed, an end exactly 8 hours
            // ahead passes and one 8.5 hours ahead fails.
            return (decimal)(endDate.Value - dateTimeInfoProvider.Now).TotalHours > timeRecordingSettings.AllowedHoursInFuture;
        }
    }
}
