using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using DorvaLin.Core.Base.Resource.Strings;
using Xunit;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// Tests of what lies behind the app's licence check begin behind it as the project's tries do, through the
    /// outside tool beside the project (../shared/tools/behind, no part of the project): the README's host logs in
    /// as anna against the CRM server replacement and, at the refusal, the tool runs the rest of the session's
    /// initialization but the check and shows the session. The project itself holds no way past the check.
    /// </summary>
    internal static class BehindLicence
    {
        private static readonly Lazy<string> Tool = new Lazy<string>(BuildTool);

        // The tool is built once a run, from a copy (the shared folder may be read-only), over this project's host.
        private static string BuildTool()
        {
            var root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", ".."));
            var folder = Directory.CreateTempSubdirectory("behind-").FullName;
            var source = Path.Combine(root, "..", "shared", "tools", "behind");
            Directory.CreateDirectory(Path.Combine(folder, "src"));
            foreach (var file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(folder, "src", Path.GetFileName(file)));
            }
            var build = Process.Start(new ProcessStartInfo("dotnet", $"build \"{Path.Combine(folder, "src", "Behind.csproj")}\" -p:ProjectRoot=\"{root}\" -o \"{Path.Combine(folder, "bin")}\" -v q -nologo")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            });
            var log = build.StandardOutput.ReadToEnd();
            build.WaitForExit();
            Assert.True(build.ExitCode == 0, "The tool did not build:\n" + log);
            return Path.Combine(folder, "bin", "Behind.dll");
        }

        /// <summary>Starts the app behind the licence check with its data in the folder; the host's commands then go on.</summary>
        internal static Process Start(CrmServerFixture server, string data, StringBuilder output) => Start(server.ServerAddress, data, output);

        /// <summary>The same against a server at that address (a test that stops its own server); with signIn, anna signs in
        /// on the page of the server's sign-in service (a server started with "--identity on").</summary>
        internal static Process Start(Uri server, string data, StringBuilder output, bool signIn = false)
        {
            var start = new ProcessStartInfo("dotnet", Tool.Value)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(Tool.Value),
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
            Shows(host, output, null, "== LoginActivity", Strings.LoginFragmentTypeSelectionLogonData);
            Shows(host, output, "tap " + Strings.LoginFragmentTypeSelectionLogonData, "#continueButton");
            Shows(host, output, "type #inputField " + server.Host);
            Shows(host, output, "type #inputField.2 " + server.Port);
            Shows(host, output, "tap #sslInput", "[ ] #sslInput");
            if (signIn)
            {
                Shows(host, output, "tap #continueButton", "identity/authorize?");
                string page;
                lock (output)
                {
                    page = Regex.Match(output.ToString(), @"android\.intent\.action\.VIEW (\S+)").Groups[1].Value;
                }
                Shows(host, output, "link " + CrossAppLoginWaysTests.SignIn(page, "anna", "anna-secret"), "#noSecurityButton");
            }
            else
            {
                Shows(host, output, "tap #continueButton", "[field #inputField.2] (" + Strings.LoginScreenUserNameLabel);
                Shows(host, output, "type #inputField.2 anna");
                Shows(host, output, "type #inputField.3 anna-secret");
                Shows(host, output, "tap #loginButton", "#noSecurityButton");
            }
            Shows(host, output, "tap #noSecurityButton", Strings.ErrorMessageLoginNoMobileAppsLicense);
            Shows(host, output, "behind", "(behind the licence check: session initialized)");
            return host;
        }
    }
}
