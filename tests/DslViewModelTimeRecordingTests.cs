using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting.Server;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data.Initializer;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using VelreRa.Util;
using static DorvaLin.Tests.AndroidGwStartTests;
using static DorvaLin.Tests.DslViewModelAddressDuplicateCheckTests;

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
        /// A new time record of its own starts where the user's last record of today ended, not at the end of one of an
        /// earlier day.
        /// </summary>
        [Fact]
        public async Task ANewTimeRecordStartsWhereTodaysLastRecordEnded()
        {
            var owner = Fake<ISessionOwner>.Create();
            owner.Fake.Answers["get_Guid"] = args => (GUID) "0x0000000000000000000000000000000A";
            owner.Fake.Answers["get_DisplayName"] = args => "Anna Meier";
            var session = Fake<ISession>.Create();
            session.Fake.Answers["get_Owner"] = args => owner.Instance;
            session.Fake.Answers["get_Settings"] = args => new ServerSettings(null) { TimeRecording = new TimeRecordingSettingsObject() };
            var clock = Fake<IDateTimeInfoProvider>.Create();
            clock.Fake.Answers["get_Now"] = args => new DateTime(2026, 3, 4, 14, 0, 0);
            DataObject Record(DateTime end)
            {
                var record = new DataObject(ObjectTypeNames.TimeRecord);
                record.SetField("END_DT", end);
                record.SetField("USERGUID", owner.Instance.Guid);
                return record;
            }
            var records = new[] { Record(new DateTime(2026, 3, 3, 17, 0, 0)), Record(new DateTime(2026, 3, 4, 10, 0, 0)) };
            var backend = Fake<LorleRix.Backend.IBackend>.Create();
            backend.Fake.Answers["GetDataObjectList"] = args => Task.FromResult(new DataObjectList(records
                .Where(((Query) args[1]).Filter.IsSatisfiedBy).OrderByDescending(record => record.GetField<DateTime?>("END_DT")).Take(1)));
            var definitions = new ObjectTypeDefinitionRepository();
            definitions.ConfigureStubObjectTypeDefinitions(new[] { ObjectTypeNames.TimeRecord });
            definitions.ResolveByObjectTypeName(ObjectTypeNames.TimeRecord).AddField(new FieldDefinition("START_DT", FieldType.DateTime) { IsDatabaseField = true });
            definitions.TryGetObjectType(ObjectTypeNames.TimeRecord, out ObjectType timeRecordType);
            var factory = TestRecords.Factory(definitions);
            var newRecord = factory.CloneForEditing(factory.Create(new DataObject(ObjectTypeNames.TimeRecord), timeRecordType));

            await new GwTimeRecordObjectInitializer(session.Instance, clock.Instance, backend.Instance)
                .InitializeDataObjectAsync(newRecord, new DataObjectInitializationParametersBuilder().Build());

            Assert.Equal(new DateTime(2026, 3, 4, 10, 0, 0), newRecord["START_DT"].GetValue<DateTime?>());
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
