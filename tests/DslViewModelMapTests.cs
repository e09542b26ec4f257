using System.IO;
using System.Text;
using Xunit;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The map behind the licence check: the map app's frame opens a map session on the server and shows
    /// its page with the addresses (no starting point: the host has no location fix); a marker's route goes to navigation.
    /// </summary>
    public class DslViewModelMapTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public DslViewModelMapTests(CrmServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void TheMapShowsTheAddressesAndARouteGoesToNavigation()
        {
            var data = Directory.CreateTempSubdirectory("gw-map-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Map", "/map  (loaded: 200", "Map: Hoffmann (Berlin), Schulz (Hamburg)", "starting point: none");
                Shows(host, output, "weblink GW:///Command=FormMap;Tableguid=0xA1000000000000000000000000000002",
                    "-> another app: android.intent.action.VIEW google.navigation:q=Hafenstra%C3%9Fe%2012,", ",Hamburg,DE");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
