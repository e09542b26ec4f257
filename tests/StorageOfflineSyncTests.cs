/*
 * Runs the gW program and an in-process CRM server together to check offline synchronization end
 * to end. The server starts on a free loopback port, and the licensed host starts with its own
 * data folder. The test then drives the host through Shows from AndroidGwStartTests, passing each
 * tap or type command with the screen texts it expects. After the first sync fills the local
 * store, the server is stopped, a record's town is edited and saved offline, and a new server is
 * started on the same address. A manual sync must then carry the change up, which the test checks
 * by polling the server's REST endpoint.
 */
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
    /// Offline synchronization behind the licence check (019 SynchronizationManager and OpenSync process against the
    /// CRM server replacement's OpenSync calls).
    /// </summary>
    public class StorageOfflineSyncTests
    {
        /// <summary>
        /// Switching offline on in the settings synchronizes the records into the local database; with the server
        /// stopped, the address list still shows them, and a change saved then is sent at the next sync.
        /// </summary>
        [Fact]
        public async Task TheSyncFillsTheLocalDatabaseAndAChangeMadeOfflineIsSentAtTheNextSync()
        {
            // Port 0 lets the operating system pick a free port; the line after the start reads
            // back the address that was actually bound.
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new System.Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            // Each run gets its own data folder, deleted in the finally block, so no local
            // database from an earlier run takes part in the sync.
            var data = Directory.CreateTempSubdirectory("gw-offline-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "tap Settings", "[ ] #settingsOfflineSwitch");
                // Switching offline on starts the first sync; the test waits for the last-sync
                // line showing today.
                Shows(host, output, "tap #settingsOfflineSwitch", $"{Strings.SettingsLastSyncText}: {Strings.Today}");
                // With the server stopped, every list and record shown from here on must come from
                // the local database.
                await server.StopAsync();
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Addresses  #AppSelectorItemLabelId.2");
                Shows(host, output, "tap Addresses", "[NavigationBarButton_ShowConnectionStatus]", "Hoffmann  #itemMainText", "Schulz  #itemMainText.2", "Wagner  #itemMainText.3");
                Shows(host, output, "tap Hoffmann", "Berlin  #fieldWidgetValue.6");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Edit  #itemMainText");
                Shows(host, output, "tap Edit", "Berlin  #ValueLabel.6");
                Shows(host, output, "tap #ValueLabelContainer.6", "[field #Value]");
                Shows(host, output, "type #Value Potsdam");
                // Tapping a different field leaves the edited one, so the typed town is taken into
                // the form before saving.
                Shows(host, output, "tap #ValueLabelContainer.5", "Potsdam  #ValueLabel.5");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                // This save happens while the server is down, so it can only go into the local
                // store as a pending change.
                Shows(host, output, "tap Save", "#fieldWidgetValue.6");
                // GetLeftPart(Authority) keeps the scheme, host and the port picked at the start,
                // because the program still points at the first server's address.
                await using var again = CrmServer.CrmServerApp.Create(new[] { "--urls", address.GetLeftPart(System.UriPartial.Authority) });
                await again.StartAsync();
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Settings  #AppSelectorItemLabelId");
                Shows(host, output, "tap Settings", "#settingsSyncNowButton");
                Shows(host, output, "tap #settingsSyncNowButton");
                using var client = new HttpClient { BaseAddress = address };
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", System.Convert.ToBase64String(Encoding.ASCII.GetBytes("anna:anna-secret")));
                // The sync runs in the background, so the test polls every 500 ms for up to 60
                // seconds and stops as soon as the record contains the new town.
                var end = System.DateTime.UtcNow.AddSeconds(60);
                string hoffmann;
                do
                {
                    await Task.Delay(500);
                    hoffmann = await client.GetStringAsync("genesisrest.svc/v6.0/type/ADDRESS/A1000000000000000000000000000001");
                }
                while (!hoffmann.Contains("Potsdam") && System.DateTime.UtcNow < end);
                // This fails when the loop ended only because the 60 seconds ran out.
                Assert.Contains("\"TOWN1\":\"Potsdam\"", hoffmann);
                // A save error anywhere in the program's output would mean the offline edit was
                // not stored.
                Assert.DoesNotContain(Strings.ErrorMessageSaveFailed, output.ToString());
            }
            finally
            {
                // The program is stopped before its data folder is deleted.
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
