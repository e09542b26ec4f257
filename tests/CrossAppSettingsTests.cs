using System;
using System.IO;
using System.Text;
using DorvaLin.Core.Base.Resource.Strings;
using Xunit;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The settings app (dorvalin.settings) and its logout, behind the licence check.
    /// </summary>
    public class CrossAppSettingsTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public CrossAppSettingsTests(CrmServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Opened from the app selection, the settings show their groups; a switch changes its setting.
        /// </summary>
        [Fact]
        public void TheSettingsAppShowsItsGroupsAndChangesAToggle()
        {
            Behind((host, output) =>
            {
                Shows(host, output, "tap Settings", Strings.SettingsServerInfoCaption, Strings.SettingsImageSettingsSectionCaption, Strings.SessionListDisplayButtonLabel,
                    "[ ] #settingsSendCrashReportSwitch");
                Shows(host, output, "tap #settingsSendCrashReportSwitch", "[x] #settingsSendCrashReportSwitch");
            });
        }

        /// <summary>
        /// The settings' privacy policy and licences show the app's pages in a dialog; the session list shows its page from
        /// the app's own web server.
        /// </summary>
        [Fact]
        public void ThePrivacyPolicyLicencesAndTheSessionListShowTheirPages()
        {
            Behind((host, output) =>
            {
                Shows(host, output, "tap Settings", "#settingsPrivacyPolicyButton");
                Shows(host, output, "tap #settingsPrivacyPolicyButton", "[web ] data:text/html  (loaded: ", "Privacy policy");
                Shows(host, output, "back");
                Shows(host, output, "tap #settingsAboutButton", "[web ] data:text/html  (loaded: ", "Licences");
                Shows(host, output, "back");
                Shows(host, output, "tap #settingsShowSessionListButton", "/index.html  (loaded: 200, ");
            });
        }

        /// <summary>
        /// The settings' logout asks first; yes ends the shown session as a logout.
        /// </summary>
        [Fact]
        public void TheSettingsLogoutAsksAndEndsTheSession()
        {
            Behind((host, output) =>
            {
                Shows(host, output, "tap Settings", "#settingsLogoutButton");
                Shows(host, output, "tap #settingsLogoutButton", "-- dialog: " + Strings.LogoutButtonLabel);
                Shows(host, output, "tap " + Strings.DialogYesButtonText, "(session finished: Logout)");
            });
        }

        private void Behind(Action<System.Diagnostics.Process, StringBuilder> steps)
        {
            var data = Directory.CreateTempSubdirectory("gw-settings-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                steps(host, output);
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
