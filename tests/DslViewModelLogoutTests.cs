/*
 * Holds two test classes. The logout test builds a real WindowManager and AppViewModel over fakes,
 * shows a session whose task stays pending, runs LogoutCommandHandler and checks that the task
 * ends with the Logout reason, the window is unloaded and cleared, the lifecycle logout ran,
 * autologin is off, the password is deleted and the current user was set. The offline-unmark tests
 * give OfflineUnmarkCommandHandler a SourceContext proxy and an accessor wrapper, and vary only
 * the favorization state the local backend reports.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Handler;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Login;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.Backend;
using Setting = DorvaLin.Core.Storage.SettingStorage;
using DorvaLin.CrossApp.Core;
using DorvaLin.CrossApp.Core.Lifecycle;
using DorvaLin.CrossApp.Core.Services;
using DorvaLin.CrossApp.Core.Session;
using LorleRix.DomainEntity;
using Xunit;
using Fake = DorvaLin.Tests.DslViewModelAddressDuplicateCheckTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The logout command ("dorvalin.internal.Logout", run by the fingerprint lifecycle handler) through the real 018
    /// WindowManager hosted by the real 021 AppViewModel: the shown session ends with Logout (CrossApplication then removes
    /// it and shows the login page), the window is unloaded and the stored login is forgotten.
    /// </summary>
    public class DslViewModelLogoutTests
    {
        /// <summary>
        /// Dictionary-backed storage: Store overwrites any earlier value, and Read returns the
        /// default for a missing key but casts a stored value to T, so reading a key as another
        /// type throws InvalidCastException.
        /// </summary>
        private sealed class MemorySettingStorage : Setting.ISettingStorage
        {
            private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
            public void Store<T>(string key, T value) => _values[key] = value;
            public T Read<T>(string key, T defaultValue) => _values.TryGetValue(key, out var value) ? (T) value : defaultValue;
            public void Reset() => _values.Clear();
            public void ResetASettingForAllUsers<T>(Setting.UserSpecificSetting<T> setting) => throw new NotSupportedException();
        }

        /// <summary>
        /// A login where only the autologin setting and the password operations do anything; every
        /// other setting is null.
        /// </summary>
        private sealed class StoredLogin : ILastLoginInformation
        {
            private readonly Setting.ISettingStorage _storage = new MemorySettingStorage();
            public bool PasswordDeleted { get; private set; }
            public bool IsEmpty => false;
            public Setting.Setting<string> UserName => null;
            public Setting.Setting<string> Host => null;
            public Setting.Setting<string> Tenant => null;
            public Setting.Setting<int> Port => null;
            public Setting.Setting<bool> Ssl => null;
            /// <summary>
            /// Each read builds a new Setting over the same storage and id, so the test relies on a
            /// value written through one instance being read back through another.
            /// </summary>
            public Setting.Setting<bool> AutologinEnabled => new Setting.Setting<bool>(_storage).WithId("Login_AutologinEnabled");
            public Setting.Setting<string> Language => null;
            public Setting.Setting<Version> ServerVersion => null;
            public Setting.Setting<int> MajorServerVersion => null;
            public Task<string> GetPasswordFromSecureStorage() => Task.FromResult("secret");
            public Task<bool> SavePasswordToSecureStorage(string password) => Task.FromResult(true);
            /// <summary>
            /// Task.Yield makes the deletion complete asynchronously instead of inline before the
            /// flag is set.
            /// </summary>
            public async Task DeletePasswordFromSecureStorage()
            {
                await Task.Yield();
                PasswordDeleted = true;
            }
        }

        [Fact]
        public async Task LogoutEndsTheShownSessionWithLogoutUnloadsTheWindowAndForgetsTheLogin()
        {
            var (window, windowFake) = Fake.Fake<IManageableWindow>.Create();
            // The window reports itself initialized, and OnUnload just returns, leaving its call
            // for the assertions.
            windowFake.Answers["get_IsInitialized"] = args => true;
            windowFake.Answers["OnUnload"] = args => null;
            var (constructFactory, constructFake) = Fake.Fake<IAppConstructFactory>.Create();
            // Every Create call returns this same window, which the test compares against
            // app.Window.
            constructFake.Answers["Create"] = args => window;
            var windowManager = new WindowManager(constructFactory, null, null);

            var (lifecycle, lifecycleFake) = Fake.Fake<IApplicationLifecycleService>.Create();
            lifecycleFake.Answers["OnLogin"] = args => null;
            lifecycleFake.Answers["OnAppMainStarted"] = args => null;
            lifecycleFake.Answers["OnLogoutAsync"] = args => Task.CompletedTask;
            var (customizations, customizationsFake) = Fake.Fake<ICustomizationsService>.Create();
            customizationsFake.Answers["add_LogoChanged"] = args => null;
            var (navigation, navigationFake) = Fake.Fake<INavigationDecisionService>.Create();
            // No startup navigation is offered.
            navigationFake.Answers["StartupNavigationAvailable"] = args => false;
            var app = new AppViewModel(windowManager, lifecycle, customizations, navigation);

            var (appSession, appSessionFake) = Fake.Fake<IAppSession>.Create();
            // Answering the event's add and remove accessors lets subscribing and unsubscribing
            // succeed.
            appSessionFake.Answers["add_LogoutRequested"] = args => null;
            appSessionFake.Answers["remove_LogoutRequested"] = args => null;
            // Not awaited: this task completes only when the session finishes, so it being
            // incomplete with the window set shows the session is up and waiting.
            var shown = app.ShowSessionAsync(appSession);
            Assert.False(shown.IsCompleted);
            Assert.Same(window, app.Window);

            var login = new StoredLogin();
            login.AutologinEnabled.Value = true;
            var (session, sessionFake) = Fake.Fake<LorleRix.Backend.Interface.ISession>.Create();
            sessionFake.Answers["set_CurrentUser"] = args => null;

            // A fresh handler gets the same windowManager the app uses, a faked backend session
            // and the in-memory login.
            await new LogoutCommandHandler(windowManager, session, login).ExecuteAsync();

            // Task.WhenAny with a 10-second delay bounds the wait: if the session never finishes,
            // the delay task wins and Assert.Same fails instead of the test hanging.
            Assert.Same(shown, await Task.WhenAny(shown, Task.Delay(TimeSpan.FromSeconds(10))));
            Assert.Equal(AppSessionFinishReason.Logout, await shown);
            Assert.Null(app.Window);
            Assert.Null(windowManager.Window);
            Assert.Contains("OnUnload", windowFake.Calls);
            Assert.Contains("OnLogoutAsync", lifecycleFake.Calls);
            // Read through a new Setting instance, so this sees what the handler wrote to the
            // shared storage.
            Assert.False(login.AutologinEnabled.Value);
            Assert.True(login.PasswordDeleted);
            Assert.Contains("set_CurrentUser", sessionFake.Calls);
        }
    }

    /// <summary>
    /// "Unmark offline" (the radial menu's smartdesign.base.menuitem_unmark_offline) on a record built by the real
    /// CoreDataObjectFactory: offered only for a record the local store holds as a favourite, and it unfavorizes that record.
    /// </summary>
    public class DslViewModelOfflineUnmarkTests
    {
        /// <summary>
        /// Answers only TryGetSourceObject: it returns Source when it is of the requested type, a
        /// Held wrapper when an ICompleteCoreDataObjectAccessor is wanted and Source is a record,
        /// and null otherwise. The found value goes into args[0], which DispatchProxy writes back
        /// to the out parameter; any other member throws InvalidOperationException naming it.
        /// </summary>
        public class SourceContext : DispatchProxy
        {
            public object Source { get; set; }

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                if (targetMethod.Name == nameof(ICommandExecutionContext.TryGetSourceObject))
                {
                    var wanted = targetMethod.GetGenericArguments()[0];
                    var found = wanted.IsInstanceOfType(Source) ? Source
                        : wanted == typeof(ICompleteCoreDataObjectAccessor) && Source is ICoreDataObject data ? new Held(data)
                        : null;
                    args[0] = found;
                    return found != null;
                }
                throw new InvalidOperationException("Unexpected call ICommandExecutionContext." + targetMethod.Name);
            }
        }

        /// <summary>
        /// Hands back the wrapped record and ignores the repository it is given.
        /// </summary>
        private sealed class Held : ICompleteCoreDataObjectAccessor
        {
            private readonly ICoreDataObject _data;
            public Held(ICoreDataObject data) => _data = data;
            public Task<ICoreDataObject> GetAsync(IDataObjectRepository dataObjectRepository) => Task.FromResult(_data);
        }

        private sealed class BoolSetting : ISetting<bool>
        {
            public bool Value { get; set; }
        }

        private readonly ICoreDataObject _address;
        private readonly List<ICoreDataObject> _unfavorized = new List<ICoreDataObject>();
        /// <summary>
        /// Read by the fake local backend on each call, so each test sets it before using the
        /// handler.
        /// </summary>
        private DorvaLin.Core.Storage.Common.FavorizationState _stored;
        private readonly OfflineUnmarkCommandHandler _handler;

        public DslViewModelOfflineUnmarkTests()
        {
            var definitions = new ObjectTypeDefinitionRepository();
            definitions.ConfigureStubObjectTypeDefinitions(new ObjectTypeName[] { "ADDRESS" });
            var factory = TestRecords.Factory(definitions);
            var stored = new DataObject((ObjectTypeName) "ADDRESS");
            stored.SetField(FieldNames.Gguid, "0x0123456789ABCDEF0123456789ABCDEF");
            definitions.TryGetObjectType("ADDRESS", out ObjectType addressType);
            _address = factory.Create(stored, addressType);

            var (settings, settingsFake) = Fake.Fake<ISettings>.Create();
            // Offline is enabled and every record can be favorized, so only the stored
            // favorization state differs between the two tests.
            settingsFake.Answers["get_OfflineEnabled"] = args => new BoolSetting { Value = true };
            var (favorizingService, serviceFake) = Fake.Fake<IFavorizingService>.Create();
            serviceFake.Answers["CanFavorizeDataObject"] = args => true;
            var (favorizingHandler, handlerFake) = Fake.Fake<IFavorizingHandler>.Create();
            handlerFake.Answers["Unfavorize"] = args =>
            {
                _unfavorized.Add((ICoreDataObject) args[0]);
                return Task.CompletedTask;
            };
            var (local, localFake) = Fake.Fake<ILocalBackend>.Create();
            // The lambda reads _stored when called, not when registered.
            localFake.Answers["GetDataObjectFavorizationState"] = args => Task.FromResult(_stored);

            _handler = new OfflineUnmarkCommandHandler(settings, favorizingService, favorizingHandler, local,
                Fake.Fake<IFeatureSet>.Create().Instance, Fake.Fake<IDataObjectRepository>.Create().Instance);
            var context = DispatchProxy.Create<ICommandExecutionContext, SourceContext>();
            ((SourceContext) (object) context).Source = _address;
            _handler.SetState(context, null);
        }

        [Fact]
        public async Task AFavouriteRecordIsOfferedAndUnfavorized()
        {
            // A Favorized record is expected to be offered, succeed and be passed once, as this
            // same object, to Unfavorize.
            _stored = DorvaLin.Core.Storage.Common.FavorizationState.Favorized;

            Assert.True(await _handler.CheckAvailabilityAsync());
            Assert.Same(CommandResult.Success, await _handler.ExecuteAsync());

            Assert.Same(_address, Assert.Single(_unfavorized));
        }

        [Fact]
        public async Task ARecordNotYetOfflineIsNotOfferedAndLeftAlone()
        {
            // A record whose favorization is still in progress is expected not to be offered, and
            // ExecuteAsync called anyway is expected to fail without unfavorizing it.
            _stored = DorvaLin.Core.Storage.Common.FavorizationState.FavorizationInProgress;

            Assert.False(await _handler.CheckAvailabilityAsync());
            Assert.Same(CommandResult.Failure, await _handler.ExecuteAsync());

            Assert.Empty(_unfavorized);
        }
    }
}
