/*
 * Builds a separator line that stamps the current date and time, in the complete long format,
 * together with the display name of the session owner.
 */
using VelreRa.Util;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Features.TextProcessing.Timestamp
{
    public class TimestampProvider : ITimestampProvider
    {
        readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        readonly IDateFormatter _dateFormatter;
        readonly ISession _session;

        public TimestampProvider(IDateTimeInfoProvider dateTimeInfoProvider,
            IDateFormatter dateFormatter,
            ISession session)
        {
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _dateFormatter = dateFormatter;
            _session = session;
        }

        public string GetCurrentTimestamp()
        {
            var now = _dateTimeInfoProvider.Now;

            var nowString = _dateFormatter.FormatDateTime(now, DateTimeFormatOption.Complete,
                DateTimeFormatLength.Long, false);

            var username = _session.Owner.DisplayName;

            // For a formatted time T and display name N, this returns "----- T (N) -----".
            return $"----- {nowString} ({username}) -----";
        }
    }
}
