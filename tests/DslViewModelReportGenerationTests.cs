/*
 * Starts the app behind the licence check against the shared CrmServerFixture and drives it with
 * text commands through Shows, which checks the host's output for the expected strings. The single
 * test opens an address record, picks two report templates from its overflow menu and checks where
 * each one ends up.
 */
using System.IO;
using System.Text;
using Xunit;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// Reports behind the licence check: a record's menu lists the server's report templates; a text
    /// report goes to another app, a JSON report opens in the report viewer.
    /// </summary>
    public class DslViewModelReportGenerationTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public DslViewModelReportGenerationTests(CrmServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void AReportOfAnAddressOpensInAnotherAppOrInTheViewer()
        {
            // Each run gets a fresh data directory, removed in the finally block.
            var data = Directory.CreateTempSubdirectory("gw-report-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText");
                Shows(host, output, "tap Hoffmann");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Report");
                Shows(host, output, "tap Report", "Address data", "Address sheet");
                // The text report is handed to another app as a VIEW intent on a content URI
                // ending in .txt.
                Shows(host, output, "tap Address sheet", "-> another app: android.intent.action.VIEW content://", ".txt");
                Shows(host, output, "back");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Report");
                Shows(host, output, "tap Report", "Address data");
                // The JSON template opens the viewer page with report=partial, loaded with status
                // 200.
                Shows(host, output, "tap Address data", "Address data  #navigationBarTitle", "/index.html?report=partial  (loaded: 200");
            }
            finally
            {
                // The host is stopped before its data directory is deleted, whether the steps
                // passed or failed.
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
