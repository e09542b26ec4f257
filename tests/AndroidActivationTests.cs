using System.IO;
using System.Text;
using DorvaLin.Core.Base.Resource.Strings;
using Xunit;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// What the platform hands to the app from outside, behind the licence check (issue 30): the manifest's activation
    /// activities take the host's intents and the activation service carries them out in the shown session.
    /// </summary>
    public class AndroidActivationTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public AndroidActivationTests(CrmServerFixture server)
        {
            _server = server;
        }

        private void Behind(params string[] commandsAndTexts)
        {
            var data = Directory.CreateTempSubdirectory("gw-activation-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                for (var i = 0; i < commandsAndTexts.Length; i += 2)
                {
                    Shows(host, output, commandsAndTexts[i], commandsAndTexts[i + 1]);
                }
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>Job 7: an app link opens the app; a link to a record the server does not have says so.</summary>
        [Fact]
        public void DeepLinksOpenTheAppOrSayTheRecordIsUnknown()
        {
            Behind("link gw-mobile://app/smartdesign.appointment", "Calendar  #navigationBarTitle",
                "link gw-mobile://type/ADDRESS/A1000000000000000000000000000009", Strings.ErrorMessageNavigateToLink);
        }

        /// <summary>Job 5: a vCard opens the new address's company assignment; a broken card is refused.</summary>
        [Fact]
        public void AVCardStartsANewAddressAndABrokenOneIsRefused()
        {
            var cards = Directory.CreateTempSubdirectory("gw-vcf-").FullName;
            File.WriteAllText(Path.Combine(cards, "contact.vcf"), "BEGIN:VCARD\r\nVERSION:3.0\r\nN:Neumann;Petra;;;\r\nORG:Neumann Kfz\r\nEND:VCARD\r\n");
            File.WriteAllText(Path.Combine(cards, "broken.vcf"), "BEGIN:VCARD\r\nno card\r\n");
            Behind("open " + Path.Combine(cards, "broken.vcf"), Strings.VCardImportCouldNotReadFileErrorText,
                "open " + Path.Combine(cards, "contact.vcf"), "Firma zuordnen  #navigationBarTitle");
            Directory.Delete(cards, true);
        }
    }
}
