/*
 * Drives opportunities and leads end to end through a host started behind the licence check
 * against a CRM server replacement. Each Shows step pairs a command with the texts the test looks
 * for in the captured output. The first test uses the class-wide server fixture. The offline test
 * and the lead conversion each start their own server on a free port, because they stop it or
 * change its records. Every test gets a fresh temporary data directory, and it kills the host and
 * deletes that directory in finally.
 */
using System;
using System.IO;
using System.Linq;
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
    /// Opportunities behind the licence check: an opportunity's form lists its positions and their total;
    /// a product added from the product catalog becomes a position, saved on the server, and the total counts it.
    /// </summary>
    public class DslViewModelOpportunityTests : IClassFixture<CrmServerFixture>
    {
        /// <summary>
        /// xUnit creates this fixture once and shares it among the class's tests, so tests using it
        /// must leave it running.
        /// </summary>
        private readonly CrmServerFixture _server;

        public DslViewModelOpportunityTests(CrmServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void AProductFromTheCatalogIsAddedAsAPositionAndCountedInTheTotal()
        {
            // A fresh directory per test keeps the host's local data apart from other runs.
            var data = Directory.CreateTempSubdirectory("gw-opportunity-").FullName;
            var output = new StringBuilder();
            // The host writes its screen output into this builder, which Shows and the later
            // assertions search.
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Opportunities", "Site crane rental  #itemMainText");
                // Before the change the opportunity has one listed position and a total of
                // 1,500.00.
                Shows(host, output, "tap Site crane rental", "Mobile crane  #opportunityPositionCaption", "1,500.00 EUR  #opportunityPositionsListSumAmount");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Product catalog");
                // The catalog shows at least three add buttons; the suffixed name picks the one to
                // tap next.
                Shows(host, output, "tap Product catalog", "[ProductCatalogListItemView] Safety harness", "#productCatalogAddButton.3");
                Shows(host, output, "tap #productCatalogAddButton.2");
                // The total rises from 1,500.00 to 1,540.00, so the new position adds 40.00.
                Shows(host, output, "tap Opportunity position edit apply", "Safety harness  #opportunityPositionCaption.2", "1,540.00 EUR  #opportunityPositionsListSumAmount");
                // Going back and opening the record again shows the same position and total as
                // saved on the server.
                Shows(host, output, "tap NavigationBarButton_NavigateBack", "Site crane rental  #itemMainText");
                Shows(host, output, "tap Site crane rental", "Safety harness  #opportunityPositionCaption.2", "1,540.00 EUR  #opportunityPositionsListSumAmount");
            }
            finally
            {
                // The host is killed before its data directory is deleted, so it no longer uses
                // the files.
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// With offline on and the server stopped, a product from the catalogue is added as a position of the synced
        /// opportunity: the price recalculation falls back to the local calculators and the position is stored locally.
        /// </summary>
        [Fact]
        public async Task OfflineAProductFromTheCatalogIsAddedAndTheTotalComputedLocally()
        {
            // Port 0 lets the system pick a free port; the real address is then read from the
            // server's address feature.
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-opportunity-offline-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "tap Settings", "[ ] #settingsOfflineSwitch");
                // Turning offline on syncs the data, and the last-sync text showing today marks
                // the sync as done.
                Shows(host, output, "tap #settingsOfflineSwitch", $"{Strings.SettingsLastSyncText}: {Strings.Today}");
                // The server is stopped only after the sync, so every later step must work from
                // local data.
                await server.StopAsync();
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Opportunities  #AppSelectorItemLabelId");
                Shows(host, output, "tap Opportunities", "Site crane rental  #itemMainText");
                // The synced opportunity shows the same 1,500.00 total without the server.
                Shows(host, output, "tap Site crane rental", "1,500.00 EUR  #opportunityPositionsListSumAmount");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Product catalog");
                Shows(host, output, "tap Product catalog", "#productCatalogAddButton.3");
                Shows(host, output, "tap #productCatalogAddButton.2");
                // The same 1,540.00 result as online, now computed by the local calculators.
                Shows(host, output, "tap Opportunity position edit apply", "Safety harness  #opportunityPositionCaption.2", "1,540.00 EUR  #opportunityPositionsListSumAmount");
                // A save failure would show this message in the output; its absence means the
                // local store took the position.
                Assert.DoesNotContain(Strings.ErrorMessageSaveFailed, output.ToString());
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// A lead's "Convert into opportunity" opens the new opportunity, made on the server from the lead,
        /// in its edit form, and the lead is marked converted. It changes records, so it runs on its own server.
        /// </summary>
        [Fact]
        public async Task ALeadIsConvertedIntoAnOpportunity()
        {
            // Conversion changes records, so this test uses its own server rather than the shared
            // fixture.
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-lead-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "tap Leads", "Solar roof for depot  #itemMainText");
                // The lead's status field starts at the new-status value.
                Shows(host, output, "tap Solar roof for depot", Strings.LeadStatusSuggestionValueNew + "  #fieldWidgetValue.2");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Convert into opportunity");
                // After the conversion the opportunity form opens and carries the lead's title.
                Shows(host, output, "tap Convert into opportunity", "Opportunities  #navigationBarTitle", "Solar roof for depot  #ValueLabel");
                // Back on the lead, the same status field now shows the converted value.
                Shows(host, output, "tap NavigationBarButton_NavigateBack", Strings.LeadStatusSuggestionValueConverted + "  #fieldWidgetValue.2");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
