using System;
using System.IO;
using System.Text;
using Xunit;
using DorvaLin.Core.Base.Resource.Strings;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The session's main window, behind the licence check: what the program opens after login and its navigation.
    /// </summary>
    public class CrossAppSessionWindowTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public CrossAppSessionWindowTests(CrmServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// The window opens at the app selection with the apps of the server's app network; tapping one opens it in the
        /// tab with back and home, and home leads back to the app selection.
        /// </summary>
        [Fact]
        public void TheWindowOpensAtTheAppSelectionAndHomeLeadsBackFromAnApp()
        {
            var data = Directory.CreateTempSubdirectory("gw-window-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "show", Strings.InAppCockpitName + "  #AppSelectorItemLabelId", "Addresses  #AppSelectorItemLabelId.2", "Calendar", "Tasks", "Search",
                    "[NavigationBarButton_ShowOverflowMenu]");
                Shows(host, output, "tap Addresses", "[NavigationBarButton_NavigateBack]", "[NavigationBarButton_NavigateToHome]");
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Addresses  #AppSelectorItemLabelId.2");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
