using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// Events, distribution lists and surveys behind the licence check: a list's form shows its contacts,
    /// the addresses the server links to it; an address's Survey lists the server's templates, and one creates a questionnaire;
    /// an event shows its registrations, a registration the event's appointments; a questionnaire opens its survey form.
    /// </summary>
    public class DslViewModelDistributionSurveyTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public DslViewModelDistributionSurveyTests(CrmServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// The list's action adds an address chosen in the selection that opens (the server links it to the list) and removes it
        /// again, chosen among the list's contacts. Its own server: it changes the list.
        /// </summary>
        [Fact]
        public async Task ADistributionListShowsItsContactsAndASurveyIsCreatedFromATemplate()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-distribution-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(address, data, output);
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("anna:anna-secret")));
            var members = new Uri(address, "genesisrest.svc/v6.0/type/GWDISTRIBUTION/F6000000000000000000000000000001/address/list");
            try
            {
                Shows(host, output, "tap Distribution lists", "Newsletter customers  #itemMainText");
                Shows(host, output, "tap Newsletter customers", "Contacts  #listCaption", "Hoffmann  #itemMainText", "Schulz  #itemMainText.2", "[ImageView #actionIcon]  (tap)");
                Shows(host, output, "tap #actionIcon", "Add contact  #itemMainText", "Remove contact  #itemMainText");
                Shows(host, output, "tap Add contact", "Add contact  #navigationBarTitle");
                Shows(host, output, "type #searchEditText Wagner");
                Shows(host, output, "search #searchEditText", "Wagner  #itemMainText\n");
                Shows(host, output, "tap #itemMainText");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Apply  #itemMainText");
                Shows(host, output, "tap Apply", "Wagner  #itemMainText.3", "List extended item caption details  #itemMainText.4", "Notification contact added to distribution list");
                Assert.Contains("A1000000000000000000000000000003", await client.GetStringAsync(members));
                Shows(host, output, "tap #actionIcon", "Remove contact  #itemMainText");
                Shows(host, output, "tap Remove contact", "Remove contact  #navigationBarTitle", "Wagner  #itemMainText.3");
                Shows(host, output, "tap Wagner");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Apply  #itemMainText");
                Shows(host, output, "tap Apply", "Schulz  #itemMainText.2", "List extended item caption details  #itemMainText.3");
                Assert.DoesNotContain("A1000000000000000000000000000003", await client.GetStringAsync(members));
                Assert.Contains("A1000000000000000000000000000002", await client.GetStringAsync(members));
                Shows(host, output, "tap NavigationBarButton_NavigateToHome");
                Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText");
                Shows(host, output, "tap Hoffmann");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Survey");
                Shows(host, output, "tap Survey", "Customer satisfaction  #itemMainText");
                Shows(host, output, "tap Customer satisfaction", "Template", "Customer satisfaction  #fieldWidgetValue");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        [Fact]
        public void AnEventShowsItsRegistrationsAndARegistrationTheEventsAppointments()
        {
            var data = Directory.CreateTempSubdirectory("gw-event-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Events", "Customer day  #itemMainText");
                Shows(host, output, "tap Customer day", "Registrations", "Hoffmann  #itemMainText", "Confirmed  #itemSecondaryText");
                Shows(host, output, "tap Hoffmann", "[BindingOwnerRenderableView] Customer day keynote, (", "| Customer day workshop, (");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// The event form's new registration opens the registration form linked to the event; its Save stores the
        /// registration on the server, and the event lists it. Its own server: it adds a record.
        /// </summary>
        [Fact]
        public async Task AnEventRegistersAnAddress()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-register-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "tap Events", "Customer day  #itemMainText");
                Shows(host, output, "tap Customer day");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "New registration");
                Shows(host, output, "tap New registration", "Customer day  #ValueLabel");
                Shows(host, output, "tap #ValueLabelContainer", "[field #Value]");
                Shows(host, output, "type #Value Schulz");
                Shows(host, output, "tap #ValueLabelContainer.2", "Schulz  #ValueLabel");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                Shows(host, output, "tap Save", "Schulz  #fieldWidgetValue");
                Shows(host, output, "back", "Hoffmann  #itemMainText", "Schulz  #itemMainText.2");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// A new questionnaire's edit form offers its survey: the survey form shows the template's page (the link the
        /// server gave the questionnaire), and its Save hands the page the save script, whose click sends the page's form
        /// (played with fetch: no script runs in the stand-in's web views); the survey opened again shows the saved answer.
        /// Its own server: it adds a record.
        /// </summary>
        [Fact]
        public async Task AQuestionnairesSurveyIsFilledInAndSaved()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-survey-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText");
                Shows(host, output, "tap Hoffmann");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Survey");
                Shows(host, output, "tap Survey", "Customer satisfaction  #itemMainText");
                Shows(host, output, "tap Customer satisfaction", "Customer satisfaction  #fieldWidgetValue");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Edit  #itemMainText");
                Shows(host, output, "tap Edit", "Fill in the survey  #SurveyActionGroupTitle");
                Shows(host, output, "tap Fill in the survey", "/survey/B7000000000000000000000000000001/", "(loaded: 200", "Survey: Customer satisfaction", "Save survey");
                Shows(host, output, "tap Save survey", "script: if (document.activeElement) document.activeElement.blur();");
                Shows(host, output, "fetch ?answer=Very satisfied", "= 200 ", "class=\"qProgressDlg\"><div class=\"gwt-Label\">Saved");
                Shows(host, output, "back", "Fill in the survey  #SurveyActionGroupTitle");
                Shows(host, output, "tap Fill in the survey", "Survey: Customer satisfaction");
                Shows(host, output, "fetch ?", "<input name=\"answer\" value=\"Very satisfied\">");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
