using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Android.Graphics;
using System.Threading;
using DorvaLin.Core.Base.Resource.Strings;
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
    }
}
