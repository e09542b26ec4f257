/*
 * Drives the Android app in a host process through command strings passed to Shows, attaching a
 * picked photo to an address record. The first test uses the class fixture's shared server and
 * checks the result only on the app's own screens. The second starts its own server and stops it
 * once the address is kept offline. It then saves the photo, starts a server again on the same
 * port, and polls the REST API until the document shows up with its file and its link to the
 * address. Both tests kill the host and delete their temporary data directory in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;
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
    /// A photo uploaded to a record behind the licence check: the host's picked file is the gallery's
    /// answer, it is saved as an archive document linked to the address and listed in the address's documents.
    /// </summary>
    public class AndroidDocumentUploadTests : IClassFixture<CrmServerFixture>
    {
        /// <summary>
        /// Server shared by this class's tests through xUnit's class fixture; only the first test
        /// uses it.
        /// </summary>
        private readonly CrmServerFixture _server;

        public AndroidDocumentUploadTests(CrmServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void APickedPhotoIsUploadedToTheAddressAndListedInItsDocuments()
        {
            // Each run gets its own temporary directory, which is both the host's data directory
            // and the place of the photo; deleting it recursively in finally removes both.
            var data = Directory.CreateTempSubdirectory("gw-photo-").FullName;
            var photo = Path.Combine(data, "site.png");
            // The photo's content is the fixed bytes of this Base64 literal; its file name
            // matters, since the following steps expect the text "site", the name without its
            // extension.
            File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText");
                Shows(host, output, "tap Hoffmann", "Offer Hoffmann Bau  #itemMainText");
                // The pick comes before the gallery is opened, so the file is in place when Open
                // gallery command asks for it.
                Shows(host, output, "pick " + photo);
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "New photo");
                Shows(host, output, "tap New photo", "Open gallery command");
                Shows(host, output, "tap Open gallery command", "site  #ValueLabel");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                Shows(host, output, "tap Save", Strings.NotificationSucessfulObjectCreation);
                // Going back and opening the address again shows its document list with the new
                // document under its name.
                Shows(host, output, "tap NavigationBarButton_NavigateBack", "Hoffmann  #itemMainText");
                Shows(host, output, "tap Hoffmann", "site  #itemMainText.2");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// Offline (the server stopped, the records synchronized), a picked photo saved to the address waits with its
        /// document in the pending queue; the next sync sends the document, its link to the address and its file.
        /// </summary>
        [Fact]
        public async Task APhotoSavedOfflineIsUploadedAtTheNextSync()
        {
            // Its own server, since this test stops it midway; port 0 lets the OS choose a free
            // port, which is read back from the server's address feature.
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-offline-photo-").FullName;
            var photo = Path.Combine(data, "site.png");
            File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
            var output = new StringBuilder();
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "tap Settings", "[ ] #settingsOfflineSwitch");
                // Switching offline on runs a synchronization, and the expected text is the
                // last-sync line reading today.
                Shows(host, output, "tap #settingsOfflineSwitch", $"{Strings.SettingsLastSyncText}: {Strings.Today}");
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Addresses  #AppSelectorItemLabelId.2");
                Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText");
                // The long tap opens the radial menu, whose toggle marks this address for offline
                // use, so its data is kept on the device before the server goes away.
                Shows(host, output, "longtap Hoffmann", Strings.RadialMenuToggleOffline);
                Shows(host, output, "tap " + Strings.RadialMenuToggleOffline, Strings.NotificationMarkAsFavourite);
                // From here no server is reachable, so opening the address, and saving the photo
                // below, must work from the device's data and queue.
                await server.StopAsync();
                Shows(host, output, "tap Hoffmann", "Berlin  #fieldWidgetValue.6");
                Shows(host, output, "pick " + photo);
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "New photo");
                Shows(host, output, "tap New photo", "Open gallery command");
                Shows(host, output, "tap Open gallery command", "site  #ValueLabel");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                Shows(host, output, "tap Save", Strings.NotificationSucessfulObjectCreation);
                await using var again = CrmServer.CrmServerApp.Create(new[] { "--urls", address.GetLeftPart(UriPartial.Authority) });
                await again.StartAsync();
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Settings  #AppSelectorItemLabelId");
                Shows(host, output, "tap Settings", "#settingsSyncNowButton");
                // No text is awaited here, because the sync finishes in the app's own time; the
                // loop below waits for its result instead.
                Shows(host, output, "tap #settingsSyncNowButton");
                using var client = new HttpClient { BaseAddress = address };
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes("anna:anna-secret")));
                // Polls every 500 ms for up to 60 seconds, and a record named "site" without
                // FILESIZE is passed over, so the loop waits until the file data is there too.
                var end = DateTime.UtcNow.AddSeconds(60);
                JsonNode document;
                do
                {
                    await Task.Delay(500);
                    document = JsonNode.Parse(await client.GetStringAsync("genesisrest.svc/v6.0/type/DOCUMENT/list")).AsArray()
                        .FirstOrDefault(record => (string)record["fields"]["KEYWORD"] == "site" && record["fields"]["FILESIZE"] != null);
                }
                while (document == null && DateTime.UtcNow < end);
                Assert.NotNull(document);
                Assert.Equal("ARCHIVE", (string)document["fields"]["TYPE"]);
                var guid = (string)document["fields"]["GGUID"];
                // The stored file must be byte for byte the photo that was picked.
                Assert.Equal(File.ReadAllBytes(photo), await client.GetByteArrayAsync($"genesisrest.svc/v6.0/type/DOCUMENT/{guid}/file"));
                // The address's link list must name the new document's GGUID, proving the link was
                // sent as well.
                Assert.Contains(guid, await client.GetStringAsync("genesisrest.svc/v6.0/type/ADDRESS/A1000000000000000000000000000001/link/list"));
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
