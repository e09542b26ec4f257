using System.IO;
using System.Text;
using Xunit;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// Distribution lists and surveys behind the licence check (issue 29, job 2): a list's form shows its contacts, the
    /// addresses the server links to it; an address's Survey lists the server's templates, and one creates a questionnaire.
    /// </summary>
    public class DslViewModelDistributionSurveyTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public DslViewModelDistributionSurveyTests(CrmServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void ADistributionListShowsItsContactsAndASurveyIsCreatedFromATemplate()
        {
            var data = Directory.CreateTempSubdirectory("gw-distribution-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Distribution lists", "Newsletter customers  #itemMainText");
                Shows(host, output, "tap Newsletter customers", "Contacts  #listCaption", "Hoffmann  #itemMainText", "Schulz  #itemMainText.2");
                Shows(host, output, "tap NavigationBarButton_NavigateToHome");
                Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText");
                Shows(host, output, "tap Hoffmann");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Survey");
                Shows(host, output, "tap Survey", "Customer satisfaction  #itemMainText");
                Shows(host, output, "tap Customer satisfaction", "Template", "Customer satisfaction  #fieldWidgetValue");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
