using System.IO;
using System.Text;
using Xunit;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// Opportunities behind the licence check (issue 29, job 1): an opportunity's form lists its positions and their total;
    /// a product added from the product catalog becomes a position, saved on the server, and the total counts it.
    /// </summary>
    public class DslViewModelOpportunityTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public DslViewModelOpportunityTests(CrmServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void AProductFromTheCatalogIsAddedAsAPositionAndCountedInTheTotal()
        {
            var data = Directory.CreateTempSubdirectory("gw-opportunity-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Opportunities", "Site crane rental  #itemMainText");
                Shows(host, output, "tap Site crane rental", "Mobile crane  #opportunityPositionCaption", "1,500.00 EUR  #opportunityPositionsListSumAmount");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Product catalog");
                Shows(host, output, "tap Product catalog", "#productCatalogAddButton.3");
                Shows(host, output, "tap #productCatalogAddButton.2");
                Shows(host, output, "tap Opportunity position edit apply", "Safety harness  #opportunityPositionCaption.2", "1,540.00 EUR  #opportunityPositionsListSumAmount");
                Shows(host, output, "tap NavigationBarButton_NavigateBack", "Site crane rental  #itemMainText");
                Shows(host, output, "tap Site crane rental", "Safety harness  #opportunityPositionCaption.2", "1,540.00 EUR  #opportunityPositionsListSumAmount");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
