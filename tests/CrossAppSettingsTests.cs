using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.CrossApp.Core;
using DorvaLin.CrossApp.Core.Session;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The settings app and the logout, in the README's host in this process, logged in as anna and taken behind the
    /// licence check as ../shared/tools/behind-licence does (the rest of AppSession.InitializeAsync but
    /// CheckForMobileAppsLicenseAsync, then IInternalAppViewModel.ShowSessionAsync).
    /// </summary>
    [Collection("IOC")]
    public class CrossAppSettingsTests : IClassFixture<CrmServerFixture>
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private readonly CrmServerFixture _server;
        // One app for the class, as on a device: a test that finds the login (after the logout) logs in again.
        private static DorvaLin.AndroidHost.AndroidHost _host;
        private static object[] _refusal;

        public CrossAppSettingsTests(CrmServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void TheSettingsAppShowsItsGroupsAndKeepsAToggle()
        {
            StartBehind();
            Shows("tap Settings", Strings.SettingsServerInfoCaption, Strings.SettingsImageSettingsSectionCaption, Strings.SessionListDisplayButtonLabel);
            Assert.False(IOC.Resolve<ISettings>().AutoSendCrashReports.Value);
            Shows("tap #settingsSendCrashReportSwitch", "[x] #settingsSendCrashReportSwitch");
            Assert.True(IOC.Resolve<ISettings>().AutoSendCrashReports.Value);
        }

        [Fact]
        public void TheSettingsLogoutAsksRemovesTheSessionAndShowsTheLogin()
        {
            StartBehind();
            Shows("tap Settings", "#settingsLogoutButton");
            Shows("tap #settingsLogoutButton", "-- dialog: " + Strings.LogoutButtonLabel);
            Shows("tap " + Strings.DialogYesButtonText);
            // The session window has gone: the program's loop (held at the refusal) takes the logout on.
            var showing = (IList)typeof(global::Android.App.Dialog).GetField("ShowingDialogs", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            lock (showing)
            {
                Array.ForEach(_refusal, dialog => showing.Add(dialog));
            }
            Shows("tap " + Strings.LogoutButtonLabel, Strings.DialogYesButtonText);
            Shows("tap " + Strings.DialogYesButtonText, Strings.LoginFragmentTypeSelectionLogonData);
            Assert.ThrowsAny<Exception>(() => IOC.Resolve<IAppSessionRepository>().LoadSessionAsync().GetAwaiter().GetResult());
        }

        private void StartBehind()
        {
            if (_host == null)
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("gw-settings").FullName);
                _host = new DorvaLin.AndroidHost.AndroidHost(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
                _host.Start();
            }
            else if (IOC.Resolve<IInternalAppViewModel>().IsSessionShown)
            {
                if (!_host.Show().Contains("#AppSelectorItemLabelId"))
                {
                    Shows("tap NavigationBarButton_NavigateToHome", "#AppSelectorItemLabelId");
                }
                return;
            }
            Shows(null, Strings.LoginFragmentTypeSelectionLogonData);
            Shows("tap " + Strings.LoginFragmentTypeSelectionLogonData, "#continueButton");
            _host.Type("#inputField", _server.ServerAddress.Host);
            _host.Type("#inputField.2", _server.ServerAddress.Port.ToString());
            _host.Tap("#sslInput");
            Shows("tap #continueButton", "[field #inputField.2] (" + Strings.LoginScreenUserNameLabel);
            _host.Type("#inputField.2", "anna");
            _host.Type("#inputField.3", "anna-secret");
            Shows("tap #loginButton", "#noSecurityButton");
            Shows("tap #noSecurityButton", Strings.ErrorMessageLoginNoMobileAppsLicense);
            var showing = (IList)typeof(global::Android.App.Dialog).GetField("ShowingDialogs", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            lock (showing)
            {
                _refusal = showing.Cast<object>().ToArray();
                showing.Clear();
            }
            Task.Run(async () =>
            {
                var session = await IOC.Resolve<IAppSessionRepository>().LoadSessionAsync();
                await Call(session, "AttachAsync");
                await Call(session, "CheckLoginAsync", CancellationToken.None);
                var caching = Field(session, "_metadataCachingController");
                using ((IDisposable)caching.GetType().GetMethod("DisableAutomaticCacheUpdates").Invoke(caching, null))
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
            }).GetAwaiter().GetResult();
            Shows(null, "Settings  #AppSelectorItemLabelId");
        }

        private static object Field(object target, string name) => target.GetType().GetField(name, Any).GetValue(target);

        private static Task Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethods(Any).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(target, args) as Task ?? Task.CompletedTask;
        }

        // Carries the host's command out (tap, or null for none), then waits until the app shows all the texts.
        private void Shows(string command, params string[] texts)
        {
            if (command != null)
            {
                Assert.True(_host.Tap(command.Substring(4)), "No view for " + command + "\n" + _host.Show());
            }
            Assert.True(_host.WaitFor(() => texts.All(_host.Show().Contains), TimeSpan.FromSeconds(60)), string.Join(" | ", texts) + " not shown\n" + _host.Show());
        }
    }
}
