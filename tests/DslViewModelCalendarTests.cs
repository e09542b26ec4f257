using System;
using System.Globalization;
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
        /// The calendar opens on today with its date header and hour grid, today's appointment and public holiday; a
        /// colleague chosen in the team selection adds theirs; a double tap on a free slot opens a new appointment
        /// there; the view selector lists the user's calendar views and one without public holidays leaves them out,
        /// its name the title; its toolbar's filter lists the record types it shows, public holidays among them.
        /// </summary>
        [Fact]
        public void TheCalendarShowsTodayTeamAndHolidaysAndADoubleTapOpensANewAppointment()
        {
            var data = Directory.CreateTempSubdirectory("gw-calendar-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Calendar", "Founders' Day | Current week", Strings.Today + "\n", "[CalendarContentView #CalendarScrollableArea] 00:00 | 01:00", "09:00 – 10:00 | Team meeting");
                Shows(host, output, "tap #CommandButtonIcon.4", "Ben Keller  #itemMainText.2");
                Shows(host, output, "tap Ben Keller");
                Shows(host, output, "tap Dialog OK button", "Team meeting | 11:00 – 12:00 | Service visit Wagner");
                Shows(host, output, "touch #CalendarScrollableArea 540 660 2", "14:00:00  #ValueLabel.3", "14:30:00  #ValueLabel.5");
                Shows(host, output, "back", "#CalendarScrollableArea");
                Shows(host, output, "tap #CommandButtonIcon", "Appointments and holidays  #itemMainText\n", "Appointments only  #itemMainText.2");
                Shows(host, output, "tap Appointments only", "Appointments only  #navigationBarTitle", "[CalendarHeaderView #CalendarHeaderView] Current week", "09:00 – 10:00 | Team meeting");
                Shows(host, output, "tap #CommandButtonIcon.2", "Appointments  #multipleChoiceSelectorItemLabel\n",
                    Strings.CalendarTypePublicHolidays + "  #multipleChoiceSelectorItemLabel.2");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// A swipe to the left moves the calendar on to the next day, one to the right back to today.
        /// </summary>
        [Fact]
        public void ASwipeMovesTheCalendarToTheNextOrPreviousDay()
        {
            var data = Directory.CreateTempSubdirectory("gw-calendar-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Calendar", Strings.Today + "\n");
                Shows(host, output, "swipe #CalendarScrollableArea 900 400 100 400", DateTime.Today.AddDays(1).ToString("ddd dd. MMM", CultureInfo.InvariantCulture) + "\n");
                Shows(host, output, "swipe #CalendarScrollableArea 100 400 900 400", Strings.Today + "\n");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// Turned to landscape (host command rotate: the window is laid out at 1920 x 1080, past the phone portrait's
        /// Small display class), the calendar view selector's view chosen before (in portrait a day view) shows the current week, Monday to Sunday, with
        /// the seed's appointments in it.
        /// </summary>
        [Fact]
        public void TurnedToLandscapeTheCalendarsWeekViewShowsTheWeeksAppointments()
        {
            var data = Directory.CreateTempSubdirectory("gw-calendar-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                var monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
                string Label(DateTime day) => day == DateTime.Today ? Strings.Today : day.ToString("ddd dd. MMM", CultureInfo.InvariantCulture);
                Shows(host, output, "tap Calendar", Strings.Today + "\n");
                Shows(host, output, "tap #CommandButtonIcon", "Appointments only  #itemMainText.2");
                // In portrait the chosen view is a day view; turned, it becomes the week view without being chosen again.
                Shows(host, output, "tap Appointments only", "Appointments only  #navigationBarTitle", " | " + Strings.Today + "\n");
                // The seed's appointments of today and tomorrow (when tomorrow is in this week).
                Shows(host, output, "rotate", "[CalendarHeaderView #CalendarHeaderView] Current week", Label(monday), Label(monday.AddDays(6)),
                    "09:00 – 10:00 | Team meeting", monday.AddDays(6) == DateTime.Today ? "Team meeting" : "09:00 – 10:00 | Offer meeting Hoffmann");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
