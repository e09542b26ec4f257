using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// Time recording and expenses behind the licence check, on a server of its own: the tap's position
    /// on the calendar counts on the seed's records alone.
    /// </summary>
    public class DslViewModelTimeRecordingTests
    {
        /// <summary>
        /// The time recording calendar shows today's time record and appointment; a tap on the appointment opens a new
        /// time record linked to it, with its times and duration, which the calendar shows once saved; a new expense is
        /// listed once saved.
        /// </summary>
        [Fact]
        public async Task ATappedAppointmentBecomesATimeRecordAndANewExpenseIsSaved()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-time-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "tap Time recording", "07:00 – 08:30 | Offer preparation Hoffmann | 09:00 – 10:00 | Team meeting\n");
                Shows(host, output, "touch #CalendarScrollableArea 540 360", "Time record  #navigationBarTitle", "Team meeting  #ValueLabel", "10:00  #ValueLabel.5", "1 hour  #ValueLabel.6");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                Shows(host, output, "tap Save", "09:00 – 10:00 | Team meeting | 09:00 – 10:00 | Team meeting");
                Shows(host, output, "tap NavigationBarButton_NavigateToHome");
                Shows(host, output, "tap Expenses", "Train ticket Berlin  #itemMainText");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "New expense");
                Shows(host, output, "tap New expense", "Amount  #CaptionWatermark");
                Shows(host, output, "tap #ValueLabelContainer", "[field #Value]");
                Shows(host, output, "type #Value Hotel Hamburg");
                Shows(host, output, "tap #ValueLabelContainer.2", "Hotel Hamburg  #ValueLabel");
                Shows(host, output, "type #Value 120.50");
                Shows(host, output, "tap #ValueLabelContainer", "120.5  #ValueLabel");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                Shows(host, output, "tap Save", "Hotel Hamburg  #itemMainText.2", "120.5  #itemSecondaryText.2");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// A two-day trip without overnight stay, 6 hours on Monday and 5 on Tuesday, gets the over-8h rate for the
        /// longer day; lunch and dinner provided that day deduct more than the rate, so nothing is left, not a debt.
        /// </summary>
        [Fact]
        public void MealsBeyondThePerDiemOfAShortTwoDayTripLeaveNothingNotLess()
        {
            var expenses = new DorvaLin.Core.Base.Setting.Server.ExpensesSettingsObject { DefaultCountry = "DE" };
            expenses.PerDiemExpensesOver8h.AddValue("2024_DE", "14");
            expenses.PerDiemExpensesOver24h.AddValue("2024_DE", "28");
            expenses.PerDiemDeductionLunchPercent.AddValue("2024_DE", "40");
            expenses.PerDiemDeductionDinnerPercent.AddValue("2024_DE", "40");
            var x11 = (ExpensesPerDiemCalculator) Activator.CreateInstance(typeof(ExpensesPerDiemCalculator).Assembly
                .GetType("DorvaLin.Core.DSL.ViewModel.Data.Util.ExpensesPerDiemCalculatorX11"), new ExpensesPerDiemSettings(expenses));

            var result = x11.Calculate(new DateTime(2024, 3, 4, 18, 0, 0), new DateTime(2024, 3, 5, 5, 0, 0), 0, 1, 1,
                false, false, true, false, true, false, false, 2024, "DE");

            Assert.Equal(14m, result.Gross);
            Assert.Equal(0m, result.Net);
        }
    }
}
