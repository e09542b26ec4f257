/*
 * Builds the last-login notification text by inserting the client name, the login date and the
 * login time, each wrapped in <b> tags, into the localized LastLoggedOnMessage format string.
 */
#region

using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.DomainEntity;
using static DorvaLin.Core.Base.Resource.Strings.Strings;

#endregion

namespace DorvaLin.CrossApp.Core.Lifecycle.Handler
{
    public class LastLoginMessageFormatter : ILastLoginMessageFormatter
    {
        public LastLoginMessageFormatter(IDateFormatter dateFormatter)
        {
            _dateFormatter = dateFormatter;
        }

        public string Format(LoginInformationObject lastLoginInformation)
        {
            var lastLoginTime = lastLoginInformation.LoginTimeStamp;
            var formattedDate = $"<b>{_dateFormatter.FormatDateTime(lastLoginTime, DateTimeFormatOption.DateOnly, DateTimeFormatLength.Short, false)}</b>";
            var formattedTime = $"<b>{_dateFormatter.FormatDateTime(lastLoginTime, DateTimeFormatOption.TimeOnly | DateTimeFormatOption.NoSeconds, DateTimeFormatLength.Short, false)}</b>";
            // Arguments go in the order client name, date, time, which fills the resource string's
            // {0}, {1} and {2} placeholders.
            return string.Format(LastLoggedOnMessage, $"<b>{lastLoginInformation.ClientName}</b>", formattedDate, formattedTime);
        }

        private readonly IDateFormatter _dateFormatter;
    }
}
