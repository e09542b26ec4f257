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
    /// Offline synchronization behind the licence check (019 SynchronizationManager and OpenSync process against the
    /// CRM server replacement's OpenSync calls).
    /// </summary>
    public class StorageOfflineSyncTests
    {
        /// <summary>
        /// Switching offline on in the settings synchronizes the records into the local database; with the server
        /// stopped, the address list still shows them.
        /// </summary>
        [Fact]
        public async Task TheSyncFillsTheLocalDatabaseAndTheListShowsItWithTheServerStopped()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new System.Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-offline-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "tap Settings", "[ ] #settingsOfflineSwitch");
                Shows(host, output, "tap #settingsOfflineSwitch", $"{Strings.SettingsLastSyncText}: {Strings.Today}");
                await server.StopAsync();
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Addresses  #AppSelectorItemLabelId.2");
                Shows(host, output, "tap Addresses", "[NavigationBarButton_ShowConnectionStatus]", "Hoffmann  #itemMainText", "Schulz  #itemMainText.2", "Wagner  #itemMainText.3");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
