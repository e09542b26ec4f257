using System.IO;
using System.Text;
using DorvaLin.Core.Base.Resource.Strings;
using Xunit;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The calendar behind the licence check (017 Widget/Calendar, 010's calendar views).
    /// </summary>
    public class DslViewModelCalendarTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public DslViewModelCalendarTests(CrmServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// The calendar opens on today with its date header and hour grid; its toolbar's filter lists the record types
        /// it shows, public holidays among them.
        /// </summary>
        [Fact]
        public void TheCalendarOpensOnTodayAndItsFilterListsAppointmentsAndPublicHolidays()
        {
            var data = Directory.CreateTempSubdirectory("gw-calendar-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Calendar", Strings.Today + "\n", "[CalendarContentView #CalendarScrollableArea] 00:00 | 01:00");
                Shows(host, output, "tap #CommandButtonIcon", "Appointments  #multipleChoiceSelectorItemLabel\n",
                    Strings.CalendarTypePublicHolidays + "  #multipleChoiceSelectorItemLabel.2");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
