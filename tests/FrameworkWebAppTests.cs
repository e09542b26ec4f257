using System.IO;
using System.Text;
using Xunit;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// InApp web apps behind the licence check: the seed's web app in WebAppHostView over its WebAppFrameViewModel.
    /// </summary>
    public class FrameworkWebAppTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public FrameworkWebAppTests(CrmServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// The app's link opens the web app: its page comes from the app's own web server on 127.0.0.1, which proxies the
        /// server's package of the app, and the web view gets the bridge; the page's calls through the bridge answer: a REST
        /// call in the user's session, and a dialog, answered when its button is tapped.
        /// </summary>
        [Fact]
        public void TheWebAppsPageIsServedLocallyAndItsBridgeCallsAnswer()
        {
            var data = Directory.CreateTempSubdirectory("gw-webapp-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "link gw-mobile://app/smartdesign.webapp.addresses", "[web ] http://127.0.0.1:", "/apps/content/smartdesign.webapp.addresses/index.html  (loaded: 200");
                // The page asks for the bridge first (the server's web apps get it when they ask).
                Shows(host, output, "js SD_DIRECT.initApp", "script: // Page side of the web app API");
                Shows(host, output, "js DORVALIN_DIRECT_API.fetch [\"p1\", {\"method\": \"GET\", \"path\": \"v6.0/type/ADDRESS/list\"}]",
                    "script: SD_DIRECT_API._resolvePromise(\"p1\", \"{\\n  \\\"status\\\": 200");
                Shows(host, output, "js DORVALIN_DIRECT_API.showDialog [\"Address count\", \"3 addresses\", \"info\", \"ok\", true, \"p2\"]", "-- dialog: Address count", "3 addresses");
                Shows(host, output, "tap Dialog OK button", "script: SD_DIRECT_API._resolvePromise(\"p2\"");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
