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
    /// A record's documents behind the licence check: a tap on a document listed under an address opens
    /// the document's record form (OpenRecord) with its document actions, which a person then uses. The tests that change
    /// the document start their own CRM server replacement.
    /// </summary>
    public class DslViewModelDocumentsTests : IClassFixture<CrmServerFixture>
    {
        private const string Document = "genesisrest.svc/v6.0/type/DOCUMENT/D4000000000000000000000000000001";
        private readonly CrmServerFixture _server;

        public DslViewModelDocumentsTests(CrmServerFixture server)
        {
            _server = server;
        }

        private static void Open(System.Diagnostics.Process host, StringBuilder output)
        {
            Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText");
            Shows(host, output, "tap Hoffmann", "Offer Hoffmann Bau  #itemMainText");
            Shows(host, output, "tap Offer Hoffmann Bau", "Document  #navigationBarTitle", "offer.txt  #fieldWidgetValue.2", "Offer Hoffmann Bau  #DocumentActionGroupTitle",
                Strings.DocumentActionDownloadAndOpen, Strings.DocumentActionDownloadAndEdit);
        }

        /// <summary>Runs the test against a CRM server replacement of its own, with a client signed in as anna.</summary>
        private static async Task OnOwnServerAsync(Func<System.Diagnostics.Process, StringBuilder, HttpClient, Task> test)
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            using var client = new HttpClient { BaseAddress = address };
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes("anna:anna-secret")));
            var data = Directory.CreateTempSubdirectory("gw-documents-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Open(host, output);
                await test(host, output, client);
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        private static async Task<string> WhenAsync(Func<Task<string>> read, string text)
        {
            var end = DateTime.UtcNow.AddSeconds(60);
            string value;
            while (!(value = await read()).Contains(text) && DateTime.UtcNow < end)
            {
                await Task.Delay(500);
            }
            return value;
        }

        /// <summary>Download and open fetches the file and hands it to a viewer (ACTION_VIEW).</summary>
        [Fact]
        public void ATappedDocumentOfAnAddressOpensWithItsActionsAndIsViewed()
        {
            var data = Directory.CreateTempSubdirectory("gw-documents-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Open(host, output);
                Shows(host, output, "tap " + Strings.DocumentActionDownloadAndOpen, "-> another app: android.intent.action.VIEW content://", "/OfferHoffmannBau.txt");
                Shows(host, output, "back", Strings.DocumentActionOpen);
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>The form's menu holds no entry without a caption; its Export downloads the file and writes it where the
        /// document picker's save place says (on a server of its own, whose document no other test can have changed).</summary>
        [Fact]
        public Task ExportWritesTheFileToThePickedPlace() => OnOwnServerAsync(async (host, output, client) =>
        {
            var target = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(target, "");
            try
            {
                Shows(host, output, "pick " + target);
                var from = output.Length;
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Edit  #itemMainText", "Export  #itemMainText");
                lock (output)
                {
                    // The offline entries that 017 Form/Modifier adds to every record cannot run on a document: not listed, nor blank.
                    Assert.DoesNotContain("\n  #itemMainText", output.ToString(from, output.Length - from));
                }
                Shows(host, output, "tap Export");
                var exported = await WhenAsync(() => File.ReadAllTextAsync(target), "weeks");
                if (exported == "")
                {
                    // Nothing written: the screen and the app's log say where the export stopped.
                    Shows(host, output, "show", "(the exported file)");
                }
                Assert.Equal("Offer for Hoffmann Bau GmbH: site crane, 12 weeks.\n", exported);
            }
            finally
            {
                File.Delete(target);
            }
        });

        /// <summary>Download and edit checks the document out: the server locks it for anna and the file goes to an editor;
        /// Save changes uploads the file back and the lock is released.</summary>
        [Fact]
        public Task ACheckedOutDocumentIsLockedUntilItsFileIsSavedBack() => OnOwnServerAsync(async (host, output, client) =>
        {
            Shows(host, output, "tap " + Strings.DocumentActionDownloadAndEdit, "-> another app: android.intent.action.EDIT content://", "/OfferHoffmannBau.txt");
            Assert.Contains("\"CHECKOUTUSERDESCRIPTION\":\"Anna Berger\"", await client.GetStringAsync(Document));
            Shows(host, output, "back", Strings.DocumentIsEditedByCurrentUser, Strings.DocumentActionSaveChanges, Strings.DocumentActionDiscardChanges);
            Shows(host, output, "tap " + Strings.DocumentActionSaveChanges, Strings.DocumentActionDownloadAndEdit);
            Assert.Contains("\"CHECKOUTUSERDESCRIPTION\":null", await client.GetStringAsync(Document));
        });

        /// <summary>In the edit form, Upload new version replaces the document's file on the server with the picked file.</summary>
        [Fact]
        public Task UploadNewVersionReplacesTheFileWithThePickedOne() => OnOwnServerAsync(async (host, output, client) =>
        {
            var picked = Path.Combine(Path.GetTempPath(), "offer-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(picked, "Offer, version 2: 14 weeks.\n");
            try
            {
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Edit  #itemMainText");
                Shows(host, output, "tap Edit", "Offer Hoffmann Bau  #ValueLabel");
                Shows(host, output, "pick " + picked);
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Upload new version  #itemMainText");
                Shows(host, output, "tap Upload new version");
                Assert.Equal("Offer, version 2: 14 weeks.\n", await WhenAsync(() => client.GetStringAsync(Document + "/file"), "version 2"));
            }
            finally
            {
                File.Delete(picked);
            }
        });
    }
}
