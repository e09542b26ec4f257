using System;
using System.IO;
using System.Linq;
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
    /// Linking records behind the licence check.
    /// </summary>
    public class DslViewModelRecordLinkingTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public DslViewModelRecordLinkingTests(CrmServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// An appointment's link address opens the address link search; the address found there by a typed term and tapped is linked on the server and shows in both forms.
        /// </summary>
        [Fact]
        public void AnAppointmentLinksTheChosenAddress()
        {
            var data = Directory.CreateTempSubdirectory("gw-linking-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "link gw-mobile://type/APPOINTMENT/B2000000000000000000000000000001", "Offer meeting Hoffmann  #fieldWidgetValue");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Link address  #itemMainText");
                Shows(host, output, "tap Link address", "Schulz  #itemMainText", "[field #searchEditText]");
                Shows(host, output, "type #searchEditText Schu", "[field #searchEditText] Schu");
                // Only the address holding the term is left: it is the list's first item.
                Shows(host, output, "search #searchEditText", "Schulz  #itemMainText\n");
                Shows(host, output, "tap Schulz", "Hamburg  #itemSecondaryText");
                Shows(host, output, "link gw-mobile://type/ADDRESS/A1000000000000000000000000000002", "Offer meeting Hoffmann  #itemMainText");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// An appointment's new linked contact opens an address form; its save creates the contact linked to the appointment,
        /// which lists it, and the new contact's form lists the appointment. It creates an address, so it runs on its own
        /// CRM server replacement.
        /// </summary>
        [Fact]
        public async Task AnAppointmentsNewLinkedContactIsSavedAndLinkedBothWays()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-linking-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "link gw-mobile://type/APPOINTMENT/B2000000000000000000000000000001", "Offer meeting Hoffmann  #fieldWidgetValue");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "New linked contact  #itemMainText");
                Shows(host, output, "tap New linked contact", "Address unknown contact  #businessCardTitle");
                Shows(host, output, "tap #ValueLabelContainer", "[field #Value]");
                Shows(host, output, "type #Value Krause");
                Shows(host, output, "tap #ValueLabelContainer.4");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                Shows(host, output, "tap Save", "Krause  #itemMainText.2");
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Addresses  #AppSelectorItemLabelId");
                Shows(host, output, "tap Addresses", "Krause  #itemMainText.4");
                Shows(host, output, "tap Krause", "Offer meeting Hoffmann  #itemMainText");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// A tapped linked address in an appointment's form opens the address's form, whose linked opportunity opens too.
        /// </summary>
        [Fact]
        public void ATappedLinkedRecordOpensItsForm()
        {
            var data = Directory.CreateTempSubdirectory("gw-linking-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "link gw-mobile://type/APPOINTMENT/B2000000000000000000000000000001", "Hoffmann  #itemMainText");
                Shows(host, output, "tap Hoffmann", "Lena  #fieldWidgetValue.2");
                Shows(host, output, "tap Site crane rental", "Site crane rental  #fieldWidgetValue");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// A task's form shows its parent, the address its primary link names; in edit mode a tap on the parent
        /// opens the parent search, whose last used address is chosen and applied; saved, the read form shows that parent at once
        /// and when the task is opened again. It changes the task's links, so it runs on its own CRM server replacement.
        /// </summary>
        [Fact]
        public async Task ATasksParentIsShownAndAnotherChosenAndSaved()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-linking-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Schulz  #itemMainText.2");
                Shows(host, output, "tap Schulz", "Tobias  #fieldWidgetValue.2");
                Shows(host, output, "link gw-mobile://type/TASK/C3000000000000000000000000000002", "Mira Wagner München  #itemMainText");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Edit  #itemMainText.2");
                Shows(host, output, "tap Edit", "[ImageView #removeIcon]");
                Shows(host, output, "tap Mira Wagner München", "Last used  #caption", "Schulz Logistik  #itemSecondaryText");
                Shows(host, output, "tap Schulz");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Apply  #itemMainText.2");
                Shows(host, output, "tap Apply", "Schulz Logistik, Tobias Schulz  #itemMainText");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText.2");
                Shows(host, output, "tap Save", "[ImageView #navigateIcon]", "Schulz Logistik, Tobias Schulz  #itemMainText");
                Shows(host, output, "link gw-mobile://type/TASK/C3000000000000000000000000000002", "Tobias Schulz Schulz Logistik Hamburg  #itemMainText");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// A task opens from its list and by its link.
        /// </summary>
        [Fact]
        public void ATaskOpensFromItsListAndItsLink()
        {
            var data = Directory.CreateTempSubdirectory("gw-linking-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Tasks", "Send offer to Hoffmann Bau  #itemMainText");
                Shows(host, output, "tap Send offer to Hoffmann Bau", "open  #fieldWidgetValue.2");
                Shows(host, output, "link gw-mobile://type/TASK/C3000000000000000000000000000002", "Call back Mira Wagner  #fieldWidgetValue");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
