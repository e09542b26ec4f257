/*
 * Builds a separator line from the current local time, formatted as a complete date with long
 * length, and the session owner's display name. The result looks like "----- <date and time>
 * (<name>) -----". The owner is read from the session on each call.
 */
using VelreRa.Util;
using DorvaLin.Core.Base.Session;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Timestamp
{
    public class TimestampProvider : ITimestampProvider
    {
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        private readonly DorvaLin.Core.Framework.Data.Formatting.Date.IDateFormatter _dateFormatter;
        private readonly ISession _session;

        public TimestampProvider(
            IDateTimeInfoProvider dateTimeInfoProvider,
            DorvaLin.Core.Framework.Data.Formatting.Date.IDateFormatter dateFormatter,
            ISession session)
        {
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _dateFormatter = dateFormatter;
            _session = session;
        }

        public string GetCurrentTimestamp()
        {
            var currentDateTimeInLocalTime = _dateTimeInfoProvider.Now;

            var currentDateTimeInLocalTimeString = _dateFormatter.FormatDateTime(
                currentDateTimeInLocalTime,
                DateTimeFormatOption.Complete,
                DorvaLin.Core.Framework.Data.Formatting.Date.DateTimeFormatLength.Long, false);

            // Read at call time, so the stamp reflects whoever owns the session when it is
            // created.
            var userString = _session.Owner.DisplayName;

            return $"----- {currentDateTimeInLocalTimeString} ({userString}) -----";
        }
    }
}
