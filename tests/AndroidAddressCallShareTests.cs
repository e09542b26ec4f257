using System.IO;
using System.Text;
using Xunit;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// An address's call, mail and shares behind the licence check: the record's menu hands the
    /// device's other apps the intents (the share sheet gets the vCard file or the record's link, the dialer the number).
    /// </summary>
    public class AndroidAddressCallShareTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public AndroidAddressCallShareTests(CrmServerFixture server)
        {
            _server = server;
        }

        // Starts behind the check and runs the steps (a command, then a text it shows); returns the vCard the app wrote, or null.
        private string Behind(params string[] commandsAndTexts)
        {
            var data = Directory.CreateTempSubdirectory("gw-call-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                for (var i = 0; i < commandsAndTexts.Length; i += 2)
                {
                    Shows(host, output, commandsAndTexts[i], commandsAndTexts[i + 1]);
                }
                var cards = Directory.GetFiles(data, "*.vcf", SearchOption.AllDirectories);
                return cards.Length == 0 ? null : File.ReadAllText(cards[0]);
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        private static readonly string[] Hoffmann = { "tap Addresses", "Hoffmann  #itemMainText", "tap Hoffmann", "Lindenweg 4  #fieldWidgetValue.4" };

        [Fact]
        public void AnAddressIsSharedAsVCardAndCalled()
        {
            var card = Behind(["tap Addresses", "Wagner  #itemMainText.3", "tap Wagner", "Marktplatz 1  #fieldWidgetValue.3",
                "tap NavigationBarButton_ShowOverflowMenu", "Share as vCard",
                "tap Share as vCard", "android.intent.action.SEND text/vcard",
                "back", "",
                "tap NavigationBarButton_ShowOverflowMenu", "Call",
                "tap Call", "android.intent.action.DIAL tel:%2B4989555010"]);
            Assert.Contains("N;CHARSET=utf-8:Wagner;Mira;;", card);
            Assert.Contains("ADR;WORK;CHARSET=utf-8:;;Marktplatz 1;München;;80331;", card);
            Assert.Contains("EMAIL;INTERNET;PREF:mira.wagner@example.test", card);
        }

        /// <summary>Share hands on the record's web link, under the server's web client address (its SmartDesignURL property).</summary>
        [Fact]
        public void ARecordIsSharedAsItsWebLink()
        {
            Behind([.. Hoffmann, "tap NavigationBarButton_ShowOverflowMenu", "Share  #itemMainText",
                "tap Share", "android.intent.extra.TEXT = https://application.example/smartdesign/#!type/ADDRESS/0xA1000000000000000000000000000001"]);
        }

        [Fact]
        public void AnAddressIsMailed()
        {
            Behind([.. Hoffmann, "tap NavigationBarButton_ShowOverflowMenu", "Send e-mail",
                "tap Send e-mail", "android.intent.extra.EMAIL = lena@hoffmann-bau.example"]);
        }

        /// <summary>With the setting on, a call creates a call record, which opens when the app comes back from the dialer.</summary>
        [Fact]
        public void ACallOpensItsCallRecordAfterwards()
        {
            Behind(["tap Settings", "[ ] #settingsAutoCreatePhoneCallSwitch",
                "tap #settingsAutoCreatePhoneCallSwitch", "[x] #settingsAutoCreatePhoneCallSwitch",
                "tap NavigationBarButton_NavigateToHome", "Addresses", .. Hoffmann,
                "tap NavigationBarButton_ShowOverflowMenu", "Call",
                "tap Call", "android.intent.action.DIAL tel:%2B49301234567",
                "back", "Dialed  #ValueLabel.2",
                "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText",
                "tap Save", "Lindenweg 4  #fieldWidgetValue.4"]);
        }
    }
}
