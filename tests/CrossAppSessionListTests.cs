/*
 * Starts a CRM server of its own with the identity service on and starts the host signed in to it.
 * It then signs anna in a second time as the Browser client through an OAuth authorization code
 * exchange with PKCE. The session list then has two sessions for her. The test ends the Browser
 * one through the page's native bridge and checks that the next listing no longer has it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The settings' session list (SessionListPage), behind the licence check after an OAuth login through the CRM server
    /// replacement's sign-in service: the user's sessions on the server, from its auth API.
    /// </summary>
    public class CrossAppSessionListTests
    {
        /// <summary>
        /// With anna signed in a second time elsewhere, the list shows both her sessions, the app's as the current one; ending
        /// the other drops it from the list; the header's close leads back to the settings.
        /// </summary>
        [Fact]
        public async Task TheSessionListShowsTheUsersSessionsAndEndsAnother()
        {
            // Port 0 lets the system pick a free port; the address actually bound is read back
            // from the server's addresses feature.
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0", "--identity", "on" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var identity = address + "genesisrest.svc/identity/";
            var data = Directory.CreateTempSubdirectory("gw-sessions-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(address, data, output, signIn: true);
            try
            {
                // A PKCE verifier must be 43 to 128 characters long; 43 is the shortest.
                var verifier = new string('v', 43);
                // The S256 challenge: SHA-256 of the verifier, base64url-encoded with the padding
                // dropped.
                var challenge = Convert.ToBase64String(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
                var callback = CrossAppLoginWaysTests.SignIn(identity + "authorize?client_id=Browser&scope=api.full&state=s&redirect_uri=x%3A%2F%2Fcb&code_challenge=" + challenge, "anna", "anna-secret");
                using var browser = new HttpClient();
                // The code from the callback is exchanged together with the same verifier, which
                // the server checks against the challenge; success leaves anna with a second
                // session.
                var token = await browser.PostAsync(identity + "token", new FormUrlEncodedContent(new Dictionary<string, string>
                    { ["grant_type"] = "authorization_code", ["code"] = Regex.Match(callback.ToString(), "code=([^&]+)").Groups[1].Value, ["code_verifier"] = verifier }));
                Assert.True(token.IsSuccessStatusCode);
                Shows(host, output, "tap Settings", "#settingsShowSessionListButton");
                Shows(host, output, "tap #settingsShowSessionListButton", Strings.DialogClose, Strings.SessionListCaption, "/index.html  (loaded: 200, ");
                Shows(host, output, "fetch sessions", "\"currentSession\":true", "\"displayName\":\"Browser\",\"currentSession\":false");
                string other;
                lock (output)
                {
                    // The Browser session's id is the id value just before its displayName in the
                    // fetched JSON.
                    other = Regex.Match(output.ToString(), "\"id\":\"([^\"]+)\",\"displayName\":\"Browser\"").Groups[1].Value;
                }
                Shows(host, output, $"js dorvalinNative.post [\"logoffSession\", [\"{other}\"]]", "invokeWeb(\"reload\"");
                Shows(host, output, "fetch sessions", "\"currentSession\":true");
                lock (output)
                {
                    // Only the output after the last listing is searched, since the first listing
                    // still named Browser.
                    Assert.DoesNotContain("Browser", output.ToString().Substring(output.ToString().LastIndexOf("> fetch sessions")));
                }
                Shows(host, output, "tap #CommandButtonTitle", "== AppActivity", "#settingsShowSessionListButton");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
