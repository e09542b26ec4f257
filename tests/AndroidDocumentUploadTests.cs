using System;
using System.IO;
using System.Text;
using DorvaLin.Core.Base.Resource.Strings;
using Xunit;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// A photo uploaded to a record behind the licence check (issue 30, job 2): the host's picked file is the gallery's
    /// answer, it is saved as an archive document linked to the address and listed in the address's documents.
    /// </summary>
    public class AndroidDocumentUploadTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public AndroidDocumentUploadTests(CrmServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void APickedPhotoIsUploadedToTheAddressAndListedInItsDocuments()
        {
            var data = Directory.CreateTempSubdirectory("gw-photo-").FullName;
            var photo = Path.Combine(data, "site.png");
            File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText");
                Shows(host, output, "tap Hoffmann", "Offer Hoffmann Bau  #itemMainText");
                Shows(host, output, "pick " + photo);
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "New photo");
                Shows(host, output, "tap New photo", "Open gallery command");
                Shows(host, output, "tap Open gallery command", "site  #ValueLabel");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                Shows(host, output, "tap Save", Strings.NotificationSucessfulObjectCreation);
                Shows(host, output, "tap NavigationBarButton_NavigateBack", "Hoffmann  #itemMainText");
                Shows(host, output, "tap Hoffmann", "site  #itemMainText.2");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
