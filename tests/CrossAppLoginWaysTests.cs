using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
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
    /// The login's other ways, in the README's host in a process of its own against the CRM server replacement: OAuth
    /// through the replacement's sign-in service, the QR code, the activation link and the MDM app configuration.
    /// </summary>
    public class CrossAppLoginWaysTests : IClassFixture<CrmServerFixture>, IDisposable
    {
        private readonly CrmServerFixture _server;
        private readonly string _data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "gw-login-" + Guid.NewGuid().ToString("N"))).FullName;

        public CrossAppLoginWaysTests(CrmServerFixture server)
        {
            _server = server;
        }

        public void Dispose()
        {
            Directory.Delete(_data, true);
        }

        /// <summary>
        /// Where the server offers a sign-in service, the login opens its page in the browser; the user signs in there,
        /// and the callback link completes the login, which the licence check then refuses.
        /// </summary>
        [Fact]
        public async Task OAuthLoginOpensTheSignInPageAndTheCallbackLinkCompletesIt()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0", "--identity", "on" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var output = new StringBuilder();
            using var host = StartHost(_data, output);
            try
            {
                Shows(host, output, null, Strings.LoginFragmentTypeSelectionLogonData);
                Shows(host, output, "tap " + Strings.LoginFragmentTypeSelectionLogonData, "#continueButton");
                Shows(host, output, "type #inputField " + address.Host);
                Shows(host, output, "type #inputField.2 " + address.Port);
                Shows(host, output, "tap #sslInput", "[ ] #sslInput");
                Shows(host, output, "tap #continueButton", "-> another app: android.intent.action.VIEW " + address + "genesisrest.svc/identity/authorize?");
                string page;
                lock (output)
                {
                    page = Regex.Match(output.ToString(), @"android\.intent\.action\.VIEW (\S+)").Groups[1].Value;
                }
                Shows(host, output, "link " + SignIn(page, "anna", "anna-secret"), "#noSecurityButton");
                Shows(host, output, "tap #noSecurityButton", "== AppActivity", Strings.ErrorMessageLoginNoMobileAppsLicense);
            }
            finally
            {
                host.Kill();
            }
        }

        /// <summary>The user signs in on the sign-in service's page, as in a browser: the callback its answer leads to.</summary>
        internal static Uri SignIn(string page, string user, string password)
        {
            using var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            var signIn = browser.PostAsync(page, new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = user, ["password"] = password })).Result;
            Assert.Equal(HttpStatusCode.Redirect, signIn.StatusCode);
            return signIn.Headers.Location;
        }

        /// <summary>
        /// The QR code login scans the picture the host picked: a code of something else is refused as unreadable, a
        /// code with the login's JSON fills server and user.
        /// </summary>
        [Fact]
        public void QrCodeLoginFillsServerAndUserFromTheScannedCode()
        {
            var other = QrCode("other.png", "not a login");
            var login = QrCode("login.png", $"{{\"serverAddress\":\"{_server.ServerAddress.Host}\",\"port\":{_server.ServerAddress.Port},\"sslActive\":false,\"username\":\"anna\"}}");
            var output = new StringBuilder();
            using var host = StartHost(_data, output);
            try
            {
                Shows(host, output, null, Strings.LoginFragmentTypeSelectionQrCode);
                Shows(host, output, "tap " + Strings.LoginFragmentTypeSelectionQrCode, "#scanQrCodeButton");
                Shows(host, output, "pick " + other);
                Shows(host, output, "tap #scanQrCodeButton", Strings.ErrorMessageQrCodeUnreadable);
                Shows(host, output, "tap " + Strings.DialogOkButtonText);
                Shows(host, output, "pick " + login);
                Shows(host, output, "tap #scanQrCodeButton", "http://" + _server.ServerAddress.Host + ":" + _server.ServerAddress.Port + "  #serverTitle", "[field #inputField.2] anna");
            }
            finally
            {
                host.Kill();
            }
        }

        /// <summary>
        /// The MDM's app configuration (the Android restrictions) and the activation link each preset the login:
        /// their entries fill server and user.
        /// </summary>
        [Fact]
        public void AppConfigurationAndActivationLinkPresetTheLogin()
        {
            var server = _server.ServerAddress;
            Directory.CreateDirectory(Path.Combine(_data, "example.genesisworld.dorvalin.x8"));
            File.WriteAllText(Path.Combine(_data, "example.genesisworld.dorvalin.x8", "app_restrictions.xml"),
                $"<map><string name=\"xm_serverHost\">{server.Host}</string><string name=\"xm_serverSsl\">false</string>"
                + $"<int name=\"xm_serverPort\" value=\"{server.Port}\" /><string name=\"xm_username\">ben</string></map>");
            var output = new StringBuilder();
            using var host = StartHost(_data, output);
            try
            {
                Shows(host, output, null, Strings.LoginFragmentTypeSelectionAppConfig);
                Shows(host, output, "tap " + Strings.LoginFragmentTypeSelectionAppConfig, "[field #inputField.2] ben");
                Shows(host, output, "tap #backLabel", Strings.LoginFragmentTypeSelectionAppConfig);
                Shows(host, output, "link gw-mobile://login?serverAddress=" + Uri.EscapeDataString(server.AbsoluteUri) + "&username=anna", Strings.LoginFragmentTypeSelectionActivation);
                Shows(host, output, "tap " + Strings.LoginFragmentTypeSelectionActivation, "[field #inputField.2] anna");
            }
            finally
            {
                host.Kill();
            }
        }

        // A PNG picture of a QR code holding the text, in the test's folder.
        private string QrCode(string name, string text)
        {
            var code = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.QR_CODE, Options = { Width = 240, Height = 240 } }.Write(text);
            var pixels = new int[code.Width * code.Height];
            Buffer.BlockCopy(code.Pixels, 0, pixels, 0, code.Pixels.Length);
            var path = Path.Combine(_data, name);
            using var file = File.Create(path);
            global::Android.Graphics.Bitmap.CreateBitmap(pixels, code.Width, code.Height, global::Android.Graphics.Bitmap.Config.Argb8888).Compress(global::Android.Graphics.Bitmap.CompressFormat.Png, 100, file);
            return path;
        }
    }
}
