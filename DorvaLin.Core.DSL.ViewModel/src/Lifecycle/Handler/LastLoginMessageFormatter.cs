/*
 * Builds the last-login message by filling the localized format string with the client name, the
 * login date, and the full login date and time. Each of the three values is wrapped in bold tags.
 */
namespace DorvaLin.Core.DSL.ViewModel.Lifecycle.Handler
{
    using Base.Resource.Strings;

    using Framework.Data.Formatting.Date;

    using LorleRix.DomainEntity;

    public class LastLoginMessageFormatter : ILastLoginMessageFormatter
    {
        private readonly IDateFormatter _dateFormatter;

        public LastLoginMessageFormatter(IDateFormatter dateFormatter)
        {
            _dateFormatter = dateFormatter;
        }

        public string Format(LoginInformationObject lastLoginInformation)
        {
            var dateTime = lastLoginInformation.LoginTimeStamp;

            // Argument order: 0 is the client name, 1 is the date only, 2 is the complete date and
            // time. Both dates use the short format length and the same extra flag.
            return string.Format(Strings.LastLoggedOnMessage, "<b>" + lastLoginInformation.ClientName + "</b>",
                "<b>" + _dateFormatter.FormatDateTime(dateTime, DateTimeFormatOption.DateOnly, DateTimeFormatLength.Short, true) + "</b>",
                "<b>" + _dateFormatter.FormatDateTime(dateTime, DateTimeFormatOption.Complete, DateTimeFormatLength.Short, true) + "</b>");
        }
    }
}
