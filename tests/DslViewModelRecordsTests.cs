using System.IO;
using System.Text;
using Xunit;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// Records behind the licence check (issue 28): the cockpit, record lists and forms, the smart search, the radial menu.
    /// </summary>
    public class DslViewModelRecordsTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public DslViewModelRecordsTests(CrmServerFixture server)
        {
            _server = server;
        }

        /// <summary>The address list shows the seed's addresses; tapping one opens its form with the record's fields.</summary>
        [Fact]
        public void TappingAnAddressOpensItsFormWithItsFields()
        {
            var data = Directory.CreateTempSubdirectory("gw-records-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText", "Schulz  #itemMainText.2");
                Shows(host, output, "tap Hoffmann", "Lena  #fieldWidgetValue.2", "Lindenweg 4", "+49 30 1234567");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>A long tap on an address in the list opens its radial menu with the address app's commands.</summary>
        [Fact]
        public void ALongTapOnAnAddressOpensItsRadialMenu()
        {
            var data = Directory.CreateTempSubdirectory("gw-records-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText");
                Shows(host, output, "longtap Hoffmann", "Call  #radialmenu_text", "Send e-mail  #radialmenu_text.2");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
