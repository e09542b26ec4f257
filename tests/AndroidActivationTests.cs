using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using Xunit;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// What the platform hands to the app from outside, behind the licence check: the manifest's activation
    /// activities take the host's intents and the activation service carries them out in the shown session.
    /// </summary>
    public class AndroidActivationTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public AndroidActivationTests(CrmServerFixture server)
        {
            _server = server;
        }

        private string Behind(params string[] commandsAndTexts)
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
                // The desktop shortcuts' configuration that the session wrote.
                var shortcuts = Path.Combine(data, "example.genesisworld.dorvalin.x8", "files", "DesktopShortcut", "config.json");
                return File.Exists(shortcuts) ? File.ReadAllText(shortcuts) : null;
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>An app link opens the app; a link to a record the server does not have says so.</summary>
        [Fact]
        public void DeepLinksOpenTheAppOrSayTheRecordIsUnknown()
        {
            Behind("link gw-mobile://app/smartdesign.appointment", "Calendar  #navigationBarTitle",
                "link gw-mobile://type/ADDRESS/A1000000000000000000000000000009", Strings.ErrorMessageNavigateToLink);
        }

        /// <summary>The https app link that a record's Share builds opens the record.</summary>
        [Fact]
        public void AnHttpsAppLinkOpensItsRecord()
        {
            Behind("link https://application.example/smartdesign/#!type/ADDRESS/0xA1000000000000000000000000000001", "Hoffmann  #fieldWidgetValue");
        }

        /// <summary>A vCard opens the new address's company assignment; a broken card is refused.</summary>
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

        /// <summary>A shared file opens a new archive document named after it, which is saved on the server.</summary>
        [Fact]
        public async Task ASharedFileBecomesAnArchiveDocument()
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory("gw-share-").FullName, "report.txt");
            File.WriteAllText(file, "Report\n");
            Behind("share " + file, "report  #ValueLabel", "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText",
                "tap Save", "Settings  #AppSelectorItemLabelId");
            Directory.Delete(Path.GetDirectoryName(file), true);
            using var client = new HttpClient { BaseAddress = _server.ServerAddress };
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes("anna:anna-secret")));
            Assert.Contains("\"KEYWORD\":\"report\"", await client.GetStringAsync("genesisrest.svc/v6.0/type/DOCUMENT/list"));
        }

        /// <summary>A tapped push notification with a record's type and id opens the record's app.</summary>
        [Fact]
        public void APushNotificationOpensItsRecord()
        {
            Behind("push objectType=ADDRESS recordGuid=A1000000000000000000000000000001", "Addresses  #navigationBarTitle");
        }

        /// <summary>A .gbt file naming two records opens them in a table (the base app's ShowTable); a tap on a row
        /// opens that row's record, not another's.</summary>
        [Fact]
        public void AGbtFileOpensTheRecordsItNames()
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory("gw-gbt-").FullName, "records.gbt");
            File.WriteAllText(file, "ADDRESS\n0xA1000000000000000000000000000002\n0xA1000000000000000000000000000003\n");
            Behind("open " + file, "[RenderableListItemView] Schulz | Schulz Logistik\n[RenderableListItemView] Wagner",
                "tap [RenderableListItemView].2", "Wagner  #fieldWidgetValue", "back", "[RenderableListItemView] Wagner",
                "tap [RenderableListItemView]", "Schulz  #fieldWidgetValue");
            Directory.Delete(Path.GetDirectoryName(file), true);
        }

        /// <summary>The session writes the shortcut configuration with the apps' links, and a shortcut's broadcast opens its app.</summary>
        [Fact]
        public void TheDesktopShortcutsAreWrittenAndOneOpensItsApp()
        {
            var shortcuts = Behind("shortcut command=gw-mobile://app/smartdesign.appointment", "Calendar  #navigationBarTitle");
            Assert.Contains("\"command\":\"gw-mobile://app/smartdesign.address\"", shortcuts);
            Assert.Contains("\"command\":\"gw-mobile://type/address/new?subtype=single\"", shortcuts);
        }
    }
}
