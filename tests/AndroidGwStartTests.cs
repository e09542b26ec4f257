using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DorvaLin.Core.Base.Resource.Strings;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The gW app's start as the README's host runs it, in a process of its own as on a device: GwApplication,
    /// the launcher AppActivity, the login pages against the CRM server replacement, the session's
    /// initialization and its licence check.
    /// </summary>
    public class AndroidGwStartTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public AndroidGwStartTests(CrmServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// A fresh install opens the login; a user who logs in without the ALLOWMOBILEAPPS privilege is refused
        /// with the licence message and offline use is disabled; logging out from that message leads back to the login.
        /// </summary>
        [Fact]
        public void TheAppStartsAtTheLoginAndRefusesAUserWithoutTheMobileAppsLicence()
        {
            var data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "gw-start-" + Guid.NewGuid().ToString("N"))).FullName;
            var output = new StringBuilder();
            using var host = StartHost(data, output);
            try
            {
                var port = _server.ServerAddress.Port.ToString();
                Shows(host, output, null, "== LoginActivity", Strings.LoginFragmentTypeSelectionLogonData);
                Shows(host, output, "tap " + Strings.LoginFragmentTypeSelectionLogonData, "#continueButton");
                Shows(host, output, "type #inputField " + _server.ServerAddress.Host);
                Shows(host, output, "type #inputField.2 " + port);
                Shows(host, output, "tap #sslInput", "[ ] #sslInput");
                // Once the server page has gone, the user name is the login page's second field.
                Shows(host, output, "tap #continueButton", port, "[field #inputField.2] (" + Strings.LoginScreenUserNameLabel);
                Shows(host, output, "type #inputField.2 anna");
                Shows(host, output, "type #inputField.3 anna-secret");
                Shows(host, output, "tap #loginButton", "#noSecurityButton");
                Shows(host, output, "tap #noSecurityButton", "== AppActivity", "-- dialog: ", Strings.ErrorMessageLoginNoMobileAppsLicense);
                // The refused session leaves no offline data in use (the app's log, in its data folder, says so).
                Assert.Contains("OfflineManager Offline has been disabled.", File.ReadAllText(Directory.GetFiles(data, "app.log", SearchOption.AllDirectories)[0]));
                Shows(host, output, "tap " + Strings.LogoutButtonLabel, "-- dialog: " + Strings.LogoutButtonLabel, "Anna Berger");
                Shows(host, output, "tap " + Strings.DialogYesButtonText, "== LoginActivity", Strings.LoginFragmentTypeSelectionLogonData);
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        // Starts the README's host in a process of its own; the app keeps its data under the user's data folder, here
        // the given one (a new folder is a fresh install). What the host prints is gathered in the output.
        internal static Process StartHost(string data, StringBuilder output)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            start.Environment["XDG_DATA_HOME"] = data;
            var host = Process.Start(start);
            host.OutputDataReceived += (sender, line) =>
            {
                lock (output)
                {
                    output.AppendLine(line.Data);
                }
            };
            host.BeginOutputReadLine();
            return host;
        }

        // Types the command, then waits until the app shows all the texts (asking the host to show it again
        // while it does not); a command the host could not carry out fails at once.
        internal static void Shows(Process host, StringBuilder output, string command, params string[] texts)
        {
            int from;
            lock (output)
            {
                from = output.Length;
            }
            if (command != null)
            {
                host.StandardInput.WriteLine(command);
            }
            var end = DateTime.UtcNow.AddSeconds(60);
            var again = DateTime.UtcNow.AddSeconds(3);
            string shown;
            while (true)
            {
                Thread.Sleep(300);
                lock (output)
                {
                    shown = output.ToString(from, output.Length - from);
                }
                Assert.DoesNotContain("\n! ", "\n" + shown);
                if (Array.TrueForAll(texts, shown.Contains) && shown.Contains("== ") || DateTime.UtcNow > end)
                {
                    break;
                }
                if (DateTime.UtcNow > again)
                {
                    host.StandardInput.WriteLine("show");
                    again = DateTime.UtcNow.AddSeconds(3);
                }
            }
            if (!Array.TrueForAll(texts, shown.Contains))
            {
                // The app's own log (its last lines, without stack frames) comes first: a CI prints only the message's first lines.
                var log = host.StartInfo.Environment.TryGetValue("XDG_DATA_HOME", out var data) ? Path.Combine(data, "logs", "app.log") : "";
                var tail = File.Exists(log) ? File.ReadLines(log).Where(line => !line.StartsWith("   at ")).TakeLast(12).Select(line => line.Length > 160 ? line.Substring(0, 160) : line) : Array.Empty<string>();
                Assert.Fail("After \"" + command + "\" not shown: " + string.Join(" | ", texts) + "\napp.log: " + string.Join("\n  ", tail) + "\n" + shown);
            }
        }
    }
}
