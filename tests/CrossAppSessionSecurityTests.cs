using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.CrossApp.Core.Session.Security;
using DorvaLin.CrossApp.Core.Session.Security.Verifier;
using Xunit;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The session security chosen at the login's security step, in the README's host: its configurator page at
    /// login, then, at the next start over the same data, its verifier page before the session goes on (to the
    /// licence check, which refuses ben).
    /// </summary>
    public class CrossAppSessionSecurityTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public CrossAppSessionSecurityTests(CrmServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// The PIN is entered twice (a mismatching repeat starts over); at the next start a wrong PIN is refused, a second locks the input.
        /// </summary>
        [Fact]
        public void APinSetAtLoginIsAskedForAtTheNextStart()
        {
            StartTwice(Strings.SessionSecurityConfigurePin, (host, output) =>
            {
                Shows(host, output, "keys 1234", Strings.SecurityConfigurationPinTitleConfirm);
                Shows(host, output, "keys 4321", Strings.SecurityConfigurationPinMismatchError, Strings.SecurityConfigurationPinTitleEnter);
                Shows(host, output, "keys 1234", Strings.SecurityConfigurationPinTitleConfirm);
                Shows(host, output, "keys 1234", Strings.ErrorMessageLoginNoMobileAppsLicense);
            }, (host, output) =>
            {
                Shows(host, output, null, Strings.SecurityVerificationPinTitle, "(keys)");
                Shows(host, output, "keys 1111", Strings.SecurityVerificationPinWrongError);
                // The second wrong PIN locks the input for a second (the failures are counted in the session's settings).
                Shows(host, output, "keys 1111", Strings.SecurityVerificationPinBlocked1Second);
                Thread.Sleep(2500);
                Shows(host, output, "keys 1234", Strings.ErrorMessageLoginNoMobileAppsLicense);
            });
        }

        /// <summary>
        /// The server password is checked when it is set and at the next start; a wrong one is refused both times.
        /// </summary>
        [Fact]
        public void AServerPasswordSetAtLoginIsAskedForAtTheNextStart()
        {
            StartTwice(Strings.SessionSecurityConfigurePassword, (host, output) =>
            {
                Shows(host, output, "type #inputField wrong");
                Shows(host, output, "tap " + Strings.SecurityConfigurationServerPasswordContinueButton, Strings.SecurityConfigurationServerPasswordWrongError);
                Shows(host, output, "type #inputField ben-secret");
                Shows(host, output, "tap " + Strings.SecurityConfigurationServerPasswordContinueButton, Strings.ErrorMessageLoginNoMobileAppsLicense);
            }, (host, output) =>
            {
                Shows(host, output, null, Strings.SecurityVerificationServerPasswordTitle);
                Shows(host, output, "type #inputField wrong");
                Shows(host, output, "tap " + Strings.SecurityVerificationServerPasswordContinueButton, Strings.SecurityVerificationServerPasswordWrongError);
                Shows(host, output, "type #inputField ben-secret");
                Shows(host, output, "tap " + Strings.SecurityVerificationServerPasswordContinueButton, Strings.ErrorMessageLoginNoMobileAppsLicense);
            });
        }

        /// <summary>
        /// A session locked by the server password, whose authentication gives no password check, is not opened unchecked.
        /// </summary>
        [Fact]
        public async Task AServerPasswordLockThatCannotBeCheckedDoesNotOpenTheSession()
        {
            var verifier = new SessionSecurityVerifier(null, null, null, null, null, null, null, null);

            var result = await verifier.VerifyAsync(null, new ServerPasswordSessionSecurity(), NullServerPasswordVerifier.Default);

            Assert.Equal(SessionSecurityVerificationResult.Logout, result);
        }

        // A fresh install logs in as ben and chooses the security, then the app starts again over the same data.
        private void StartTwice(string security, Action<System.Diagnostics.Process, StringBuilder> configure, Action<System.Diagnostics.Process, StringBuilder> verify)
        {
            var data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "gw-security-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var output = new StringBuilder();
                using (var host = StartHost(data, output))
                {
                    try
                    {
                        Shows(host, output, null, "== LoginActivity", Strings.LoginFragmentTypeSelectionLogonData);
                        Shows(host, output, "tap " + Strings.LoginFragmentTypeSelectionLogonData, "#continueButton");
                        Shows(host, output, "type #inputField " + _server.ServerAddress.Host);
                        Shows(host, output, "type #inputField.2 " + _server.ServerAddress.Port);
                        Shows(host, output, "tap #sslInput");
                        Shows(host, output, "tap #continueButton", "[field #inputField.2] (" + Strings.LoginScreenUserNameLabel);
                        Shows(host, output, "type #inputField.2 ben");
                        Shows(host, output, "type #inputField.3 ben-secret");
                        Shows(host, output, "tap #loginButton", security);
                        Shows(host, output, "tap " + security, "== AppControlPageActivity", Strings.SecurityConfigurationBackButton);
                        configure(host, output);
                    }
                    finally
                    {
                        host.Kill();
                        host.WaitForExit();
                    }
                }
                output = new StringBuilder();
                using (var host = StartHost(data, output))
                {
                    try
                    {
                        verify(host, output);
                    }
                    finally
                    {
                        host.Kill();
                    }
                }
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }
    }
}
