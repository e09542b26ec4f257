using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// Records behind the licence check: the cockpit, record lists and forms, the smart search, the radial menu.
    /// </summary>
    public class DslViewModelRecordsTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public DslViewModelRecordsTests(CrmServerFixture server)
        {
            _server = server;
        }

        /// <summary>The address list shows the seed's addresses; tapping one opens its form with the record's fields.</summary>
        [Fact]
        public void TappingAnAddressOpensItsFormWithItsFields()
        {
            var data = Directory.CreateTempSubdirectory("gw-records-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText", "Schulz  #itemMainText.2");
                Shows(host, output, "tap Hoffmann", "Lena  #fieldWidgetValue.2", "Lindenweg 4", "+49 30 1234567");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>An address's form shows its linked records under their role, the count of its appointments and a chart of them
        /// by location.</summary>
        [Fact]
        public void AnAddressFormShowsLinkedRecordsByRoleAMetricAndAChart()
        {
            var data = Directory.CreateTempSubdirectory("gw-records-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText");
                Shows(host, output, "tap Hoffmann", "Customer  #roleCaption", "Site crane rental", "[MetricView] Appointment count | 1",
                    "Appointments by location", "[BindingOwnerRenderableView] Berlin");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>An address's form shows a table of its appointments: the column headers and a row with the appointment's values.</summary>
        [Fact]
        public void AnAddressFormShowsATableWithItsColumnsAndRows()
        {
            var data = Directory.CreateTempSubdirectory("gw-records-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText");
                Shows(host, output, "tap Hoffmann", "[RenderableTableHeaderView #tableHeader] " + Strings.FieldTitleCaption + " | " + Strings.FieldTitleDescription,
                    "[RenderableListItemView] Offer meeting Hoffmann | Berlin");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// A long tap on an address in the list opens its radial menu with the address app's commands; Call dials. A task's
        /// menu has the base app's items: its Dossier closes the menu and shows the task's linked records in a table,
        /// and the next long tap opens a menu again.
        /// </summary>
        [Fact]
        public void ALongTapOnAnAddressOrATaskOpensItsRadialMenu()
        {
            var data = Directory.CreateTempSubdirectory("gw-records-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText");
                Shows(host, output, "longtap Hoffmann", "Dossier  #radialmenu_text\n", "Call  #radialmenu_text.3", "Send e-mail  #radialmenu_text.4");
                Shows(host, output, "tap Call", "-> another app: android.intent.action.DIAL tel:%2B49301234567");
                Shows(host, output, "back", "Hoffmann  #itemMainText");
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Tasks  #AppSelectorItemLabelId");
                Shows(host, output, "tap Tasks", "Check crane offer  #itemMainText.3");
                Shows(host, output, "longtap Send offer to Hoffmann Bau", "Dossier  #radialmenu_text\n", "Edit record  #radialmenu_text.2");
                int from;
                lock (output)
                {
                    from = output.Length;
                }
                Shows(host, output, "tap Dossier", "[RenderableListItemView] Hoffmann\n");
                lock (output)
                {
                    Assert.DoesNotContain("#radialmenu", output.ToString(from, output.Length - from));
                }
                Shows(host, output, "back", "Check crane offer  #itemMainText.3");
                Shows(host, output, "longtap Check crane offer", "Edit record  #radialmenu_text.2");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>A field changed in an address's edit form and saved shows in its form at once.</summary>
        [Fact]
        public void AnAddressSavedInItsEditFormShowsTheNewValue()
        {
            var data = Directory.CreateTempSubdirectory("gw-records-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Schulz  #itemMainText.2");
                Shows(host, output, "tap Schulz", "20457  #fieldWidgetValue");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Edit  #itemMainText");
                Shows(host, output, "tap Edit", "20457  #ValueLabel");
                Shows(host, output, "tap #ValueLabelContainer.5", "[field #Value] 20457");
                Shows(host, output, "type #Value 20459");
                Shows(host, output, "tap #ValueLabelContainer.6", "20459  #ValueLabel");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                Shows(host, output, "tap Save", "20459  #fieldWidgetValue");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>The cockpit lists today's appointment (the seed's, dated today by the replacement).</summary>
        [Fact]
        public void TheCockpitShowsTodaysAppointments()
        {
            var data = Directory.CreateTempSubdirectory("gw-records-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap " + Strings.InAppCockpitName, Strings.CockpitAppointmentSectionCaption, "Team meeting  #itemMainText");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>The cockpit header's previous-day command shows yesterday, when the seed has no appointment.</summary>
        [Fact]
        public void TheCockpitsDaySwitchShowsThePreviousDay()
        {
            var data = Directory.CreateTempSubdirectory("gw-records-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap " + Strings.InAppCockpitName, Strings.Today + "  (tap)", "Team meeting  #itemMainText");
                Shows(host, output, "tap #CommandButtonIcon", Strings.Yesterday + "  (tap)", Strings.CockpitTheSectionIsEmpty);
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>The settings switch on the cockpit's phone call section (only the open ones) and job section; the cockpit then
        /// lists today's open phone call and tasks (on its own replacement, whose seed records no other test changes).</summary>
        [Fact]
        public async Task TheCockpitShowsTheSectionsSwitchedOnInTheSettings()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-records-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "tap Settings", Strings.CockpitPhoneCallSectionCaption + "  #theText.2", "[ ] #theSwitch.2", Strings.CockpitJobSectionCaption + "  #theText.3");
                Shows(host, output, "tap #theSwitch.2", "[x] #theSwitch.2", Strings.SettingsCockiptAvailabilityOnlyOpen + "  #theText.3", Strings.CockpitJobSectionCaption + "  #theText.4");
                Shows(host, output, "tap #theSwitch.3", "[x] #theSwitch.3");
                Shows(host, output, "tap #theSwitch.4", "[x] #theSwitch.4");
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", Strings.InAppCockpitName);
                Shows(host, output, "tap " + Strings.InAppCockpitName, "Team meeting", "Call Tobias Schulz", "Check crane offer");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>A term typed into the smart search lists the records the replacement's search finds.</summary>
        [Fact]
        public void TheSmartSearchListsTheRecordsATermFinds()
        {
            var data = Directory.CreateTempSubdirectory("gw-records-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Search", "[field #searchText]");
                Shows(host, output, "type #searchText Hoff", "Lena Hoffmann Hoffmann Bau GmbH Berlin  #itemMainText", "Send offer to Hoffmann Bau");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// The radial menu of an appointment in the search's list offers a new linked memo; it opens a new document's form,
        /// whose save creates the memo on the server, linked to the appointment (the test's own server: it adds records).
        /// </summary>
        [Fact]
        public async Task TheRadialMenusNewLinkedMemoIsCreatedLinkedToTheRecord()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-records-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "tap Search", "[field #searchText]");
                Shows(host, output, "type #searchText Workshop", "Workshop planning Leipzig  #itemMainText");
                Shows(host, output, "longtap Workshop planning Leipzig", Strings.RadialMenuMemo + "  #radialmenu_text");
                Shows(host, output, "tap " + Strings.RadialMenuMemo, "Document  #navigationBarTitle", "Subject  #CaptionWatermark");
                Shows(host, output, "tap #ValueLabelContainer", "[field #Value]");
                Shows(host, output, "type #Value Agenda notes");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                Shows(host, output, "tap Save", Strings.NotificationSucessfulObjectCreation);
                using var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes("anna:anna-secret")));
                var links = await client.GetStringAsync(address + "genesisrest.svc/v6.0/type/APPOINTMENT/B2000000000000000000000000000003/link/list?object-type=DOCUMENT");
                Assert.Contains("DOCUMENT", links);
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
