using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Host = DorvaLin.AndroidHost.AndroidHost;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.CrossApp.Core;
using DorvaLin.CrossApp.Core.Session;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// One session of the gW app behind its licence check, for the tests of what lies behind it: the app starts in this
    /// process through examples/AndroidHost with its data in a folder of its own (where a watch is paired, see
    /// stubs/Android/JavaSide/Wearable.cs), anna logs in against the CRM server replacement as the README says, and at the
    /// licence refusal the rest of AppSession.InitializeAsync runs but CheckForMobileAppsLicenseAsync, then the session
    /// is shown (IInternalAppViewModel.ShowSessionAsync). The project itself holds no way past the check.
    /// </summary>
    public sealed class BehindLicenceSession : IAsyncLifetime
    {
        private readonly CrmServerFixture _server = new CrmServerFixture();
        private string _previousDataHome;
        private string _data;

        public Host Host { get; private set; }

        /// <summary>The app's data folder.</summary>
        public string AppData { get; private set; }

        public async Task InitializeAsync()
        {
            await _server.InitializeAsync();
            _data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "behind-" + Guid.NewGuid().ToString("N"))).FullName;
            _previousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _data);
            Host = new Host(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
            AppData = Directory.CreateDirectory(Path.Combine(_data, Host.Package, "watch")).Parent.FullName;
            Host.Start();
            Until(Strings.LoginFragmentTypeSelectionLogonData, () => Host.Tap(Strings.LoginFragmentTypeSelectionLogonData));
            Until("#continueButton", () => Host.Type("#inputField", _server.ServerAddress.Host) && Host.Type("#inputField.2", _server.ServerAddress.Port.ToString()) && Host.Tap("#sslInput") && Host.Tap("#continueButton"));
            Until("[field #inputField.2] (" + Strings.LoginScreenUserNameLabel, () => Host.Type("#inputField.2", "anna") && Host.Type("#inputField.3", "anna-secret") && Host.Tap("#loginButton"));
            Until("#noSecurityButton", () => Host.Tap("#noSecurityButton"));
            Until(Strings.ErrorMessageLoginNoMobileAppsLicense, () => true);
            await Task.Run(GoBehindAsync);
        }

        public async Task DisposeAsync()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _previousDataHome);
            await _server.DisposeAsync();
            try
            {
                // The app still runs in this process and may write its log meanwhile.
                Directory.Delete(_data, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>Waits until the current activity shows the text, then acts.</summary>
        private void Until(string shows, Func<bool> act)
        {
            Assert.True(Host.WaitFor(() => Host.Show().Contains(shows), TimeSpan.FromSeconds(60)), "Not shown: " + shows + "\n" + Host.Show());
            Assert.True(act());
        }

        private static async Task GoBehindAsync()
        {
            var session = await IOC.Resolve<IAppSessionRepository>().LoadSessionAsync();
            await Call(session, "AttachAsync");
            await Call(session, "CheckLoginAsync", CancellationToken.None);
            using ((IDisposable)Field(session, "_metadataCachingController").GetType().GetMethod("DisableAutomaticCacheUpdates").Invoke(Field(session, "_metadataCachingController"), null))
            {
                await Call(session, "InitializeBackendAsync", Field(session, "_backend"), CancellationToken.None);
                foreach (var load in new[] { "LoadCurrentUserAsync", "LoadGeneralSettingsAsync", "LoadSmartSearchSettings", "LoadDossierSettingsAsync" })
                {
                    await Call(session, load, CancellationToken.None);
                }
                await IOC.Construct<DorvaLin.Core.Framework.Initialization.FrameworkInitializer>().InitializeAsync();
                await Call(session, "LoadCurrencySettingsAsync", CancellationToken.None);
                await Call(session, "LoadCountrySettingsAsync", CancellationToken.None);
            }
            await Call(Field(session, "_customizationsService"), "ApplySessionCustomizationsAsync", Field(session, "_sessionStorage"));
            // Behind the licence check: CheckForMobileAppsLicenseAsync is not run; the rest is.
            await Call(session, "CheckForOfflinePermissionAsync");
            await Call(session, "CheckSecurityAsync");
            await Call(session, "SetupBackendSessionSettings");
            _ = IOC.Resolve<IInternalAppViewModel>().ShowSessionAsync(session);
        }

        private static object Field(object target, string name) => target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        private static Task Call(object target, string name, params object[] args)
        {
            var method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).First(m => m.Name == name && m.GetParameters().Length == args.Length);
            return method.Invoke(target, args) as Task ?? Task.CompletedTask;
        }
    }

    [CollectionDefinition("Behind the licence check", DisableParallelization = true)]
    public class BehindLicenceCollection : ICollectionFixture<BehindLicenceSession>
    {
    }
}
