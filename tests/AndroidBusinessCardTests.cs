using System.IO;
using System.Text;
using System.Threading;
using DorvaLin.Core.Base.Resource.Strings;
using Xunit;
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
    }
}
