using System.IO;
using System.Text;
using Xunit;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// A record's documents behind the licence check (issue 30, job 1): a tap on a document listed under an address opens
    /// the document's record form (OpenRecord) with its document actions.
    /// </summary>
    public class DslViewModelDocumentsTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public DslViewModelDocumentsTests(CrmServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void ATappedDocumentOfAnAddressOpensWithItsActions()
        {
            var data = Directory.CreateTempSubdirectory("gw-documents-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText");
                Shows(host, output, "tap Hoffmann", "Offer Hoffmann Bau  #itemMainText");
                Shows(host, output, "tap Offer Hoffmann Bau", "Document  #navigationBarTitle", "offer.txt  #fieldWidgetValue.2", "Offer Hoffmann Bau  #DocumentActionGroupTitle");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
