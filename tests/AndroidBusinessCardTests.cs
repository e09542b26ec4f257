using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Android.Graphics;
using System.Threading;
using DorvaLin.Core.Base.Resource.Strings;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Path = System.IO.Path;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// A new address from a business card, behind the licence check: the address list's menu offers it, and the capture
    /// screen opens; on this host, a device without a back camera, it ends without a picture, so nothing is sent to the
    /// recognition service and no address is made.
    /// </summary>
    public class AndroidBusinessCardTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public AndroidBusinessCardTests(CrmServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void ACaptureWithoutAPictureEndsQuietly()
        {
            var data = Directory.CreateTempSubdirectory("gw-card-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Hoffmann");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "New from business card");
                Shows(host, output, "tap New from business card", "Addresses  #caption");
                Thread.Sleep(3000);
                Shows(host, output, "show", "Hoffmann");
                Assert.DoesNotContain(Strings.ErrorMessageUnknownError, output.ToString());
                Assert.DoesNotContain("business card image", File.ReadAllText(Path.Combine(data, "logs", "app.log")));
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// With a picture picked for the camera, the capture screen's shutter takes it and it goes to the recognition
        /// service (its stand-in, which recognizes nothing); the scanner's overview of the card opens.
        /// </summary>
        [Fact]
        public void APictureTakenGoesToTheRecognitionService()
        {
            var root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", ".."));
            using var ocr = Process.Start(new ProcessStartInfo("dotnet", $"run --project \"{Path.Combine(root, "stubs", "OcrService")}\" -- --urls http://127.0.0.1:0")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            });
            var data = Directory.CreateTempSubdirectory("gw-card-").FullName;
            var output = new StringBuilder();
            try
            {
                string line;
                while ((line = ocr.StandardOutput.ReadLine()) != null && !line.Contains("Now listening on: "))
                {
                }
                var prefs = Directory.CreateDirectory(Path.Combine(data, "example.genesisworld.dorvalin.x8", "shared_prefs")).FullName;
                File.WriteAllText(Path.Combine(prefs, "THEPreferences.xml"),
                    $"<map><string name=\"OcrServiceUrl\">{line.Substring(line.IndexOf("http"))}/api/v2/ocr</string></map>");
                using (var card = File.Create(Path.Combine(data, "card.png")))
                {
                    Bitmap.CreateBitmap(new int[400 * 240], 400, 240, Bitmap.Config.Argb8888).Compress(Bitmap.CompressFormat.Png, 100, card);
                }
                using var host = BehindLicence.Start(_server, data, output);
                try
                {
                    Shows(host, output, "pick " + Path.Combine(data, "card.png"));
                    Shows(host, output, "tap Addresses", "Hoffmann");
                    Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "New from business card");
                    Shows(host, output, "tap New from business card", "== BusinessCardCaptureActivity");
                    Shows(host, output, "tap #btnTakePicture", "== AppActivity", Strings.BusinessCardScannerOverviewFormTitle);
                }
                finally
                {
                    host.Kill();
                }
            }
            finally
            {
                ocr.Kill(true);
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// A new lead from a business card: the subject typed (a tap on the form's empty place ends its editing), the lead
        /// form's business-card field takes a picture with the capture screen (the picked file); the picture becomes a
        /// document linked to the lead, which is saved with the link on the server and shows in the leads list. It creates
        /// records, so it runs on its own server.
        /// </summary>
        [Fact]
        public async Task ACardTakenOnANewLeadIsSavedWithTheLead()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-card-").FullName;
            var output = new StringBuilder();
            using (var card = File.Create(Path.Combine(data, "card.png")))
            {
                Bitmap.CreateBitmap(new int[1600 * 1000], 1600, 1000, Bitmap.Config.Argb8888).Compress(Bitmap.CompressFormat.Png, 100, card);
            }
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "pick " + Path.Combine(data, "card.png"));
                Shows(host, output, "tap Leads", "Solar roof for depot");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "New lead");
                Shows(host, output, "tap New lead", "Business card front");
                Shows(host, output, "tap #ValueLabelContainer", "[field #Value]");
                Shows(host, output, "type #Value Trade fair card");
                Shows(host, output, "touch [FormScrollView] 540 1800", "Trade fair card  #ValueLabel");
                Shows(host, output, "tap [FieldValueAndLabelContainerActionButton]", "== BusinessCardCaptureActivity");
                Shows(host, output, "tap #btnTakePicture", "== AppActivity", "Business card front  #Caption.2");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                Shows(host, output, "tap Save", "Trade fair card  #itemMainText.2");
                Shows(host, output, "tap Trade fair card", "Trade fair card - Business card front  #linkFieldWidgetCaption");
                using var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes("anna:anna-secret")));
                var leads = JsonNode.Parse(await client.GetStringAsync(address + "genesisrest.svc/v6.0/type/GWSLLEAD/list")).AsArray();
                var lead = leads.Single(record => (string)record["fields"]["KEYWORD"] == "Trade fair card")["fields"];
                Assert.Contains("DOCUMENT", await client.GetStringAsync(address + $"genesisrest.svc/v6.0/type/GWSLLEAD/{lead["GGUID"]}/link/list?attribute=BCARDFRONT"));
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
