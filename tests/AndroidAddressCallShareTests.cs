using System.IO;
using System.Text;
using Xunit;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// An address's call, mail and vCard share behind the licence check (issue 30, job 3): the record's menu hands the
    /// device's other apps the intents (the share sheet gets the vCard file, the dialer the number).
    /// </summary>
    public class AndroidAddressCallShareTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public AndroidAddressCallShareTests(CrmServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void AnAddressIsSharedAsVCardAndCalled()
        {
            var data = Directory.CreateTempSubdirectory("gw-call-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText");
                Shows(host, output, "tap Hoffmann");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Share as vCard");
                Shows(host, output, "tap Share as vCard", "android.intent.action.SEND text/vcard", "Lena Hoffmann.vcf");
                Shows(host, output, "back");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Call");
                Shows(host, output, "tap Call", "android.intent.action.DIAL tel:%2B49301234567");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
