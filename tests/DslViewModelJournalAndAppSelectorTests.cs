/*
 * Holds four test classes for view-model pieces. The open-journal handler runs against faked
 * session, feature set, popup factory and window manager. A full journal check starts a CRM server
 * on a free port and drives a host through scripted tap and type steps. The app-selector
 * navigation modifier and FormContainer readiness are checked directly. The tab-caption modifier
 * resolves a caption from a faked two-column frame. Fakes come from
 * DslViewModelAddressDuplicateCheckTests, and the SourceContext proxy from
 * DslViewModelOfflineUnmarkTests answers the handler's source lookup with the record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DorvaLin.Core.Base.Resource.Strings;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using static DorvaLin.Tests.AndroidGwStartTests;
using System.Reflection;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.ViewModel.Features.Journal;
using DorvaLin.Core.DSL.ViewModel.InApp;
using DorvaLin.Core.DSL.ViewModel.Layout.Modifier;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.DSL.ViewModel.Widget.Appselection;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using Xunit;
using Fake = DorvaLin.Tests.DslViewModelAddressDuplicateCheckTests;
using SourceContext = DorvaLin.Tests.DslViewModelOfflineUnmarkTests.SourceContext;

namespace DorvaLin.Tests
{
    /// <summary>
    /// "smartdesign.base.open_journal" on a record built by the real CoreDataObjectFactory: offered only to a user holding
    /// ALLOWJOURNALVIEW on a server with the journal endpoint, for a saved record; it opens the record's journal page as an
    /// overlay popup.
    /// </summary>
    public class DslViewModelJournalTests
    {
        /// <summary>
        /// Every page handed to CreateFromPage, taken from its first argument.
        /// </summary>
        private readonly List<object> _pagesShown = new List<object>();
        /// <summary>
        /// The PopupStyle passed with each page, kept parallel to _pagesShown.
        /// </summary>
        private readonly List<PopupStyle> _styles = new List<PopupStyle>();
        /// <summary>
        /// Read by the session-owner fake on every privilege query, so a test can change it between
        /// calls on the same handler.
        /// </summary>
        private bool _journalPrivilege;
        private readonly OpenJournalCommandHandler _handler;
        /// <summary>
        /// Kept so the test can check whether ShowPopup was ever called.
        /// </summary>
        private readonly Fake.Fake<IWindowManager> _windowManager;

        public DslViewModelJournalTests()
        {
            var definitions = new ObjectTypeDefinitionRepository();
            definitions.ConfigureStubObjectTypeDefinitions(new ObjectTypeName[] { "ADDRESS" });
            var stored = new DataObject((ObjectTypeName) "ADDRESS");
            stored.SetField(FieldNames.Gguid, "0x0123456789ABCDEF0123456789ABCDEF");
            definitions.TryGetObjectType("ADDRESS", out ObjectType addressType);
            var address = TestRecords.Factory(definitions).Create(stored, addressType);

            var (owner, ownerFake) = Fake.Fake<ISessionOwner>.Create();
            // True only for the "ALLOWJOURNALVIEW" privilege and only while _journalPrivilege is
            // set; any other privilege name gets false.
            ownerFake.Answers["IsPrivilegedOperationAvailable"] = args => (string) args[0] == "ALLOWJOURNALVIEW" && _journalPrivilege;
            var (session, sessionFake) = Fake.Fake<ISession>.Create();
            sessionFake.Answers["get_Owner"] = args => owner;
            var (endpoint, endpointFake) = Fake.Fake<IServerFeature>.Create();
            // The journal endpoint is always reported available, so the privilege is the only
            // condition that changes.
            endpointFake.Answers["get_IsAvailable"] = args => true;
            var (features, featuresFake) = Fake.Fake<IServerFeatureSet>.Create();
            featuresFake.Answers["get_DataObjectJournalEndpoint"] = args => endpoint;
            var (popups, popupsFake) = Fake.Fake<IPopupViewModelFactory>.Create();
            // Records the page and its style, then returns null as the popup view model.
            popupsFake.Answers["CreateFromPage"] = args =>
            {
                _pagesShown.Add(args[0]);
                _styles.Add((PopupStyle) args[1]);
                return null;
            };
            IWindowManager windowManager;
            (windowManager, _windowManager) = Fake.Fake<IWindowManager>.Create();
            _windowManager.Answers["ShowPopup"] = args => null;

            _handler = new OpenJournalCommandHandler(null, null, session, null, null, null, definitions, features, null, null,
                windowManager, popups);
            // DispatchProxy.Create builds an ICommandExecutionContext backed by SourceContext; the
            // cast through object reaches its Source property, set to the address so
            // TryGetSourceObject yields it.
            var context = DispatchProxy.Create<ICommandExecutionContext, SourceContext>();
            ((SourceContext) (object) context).Source = address;
            // The context is given to the handler before CanExecute or ExecuteAsync is called.
            _handler.SetState(context, null);
        }

        [Fact]
        public async Task TheJournalOfASavedRecordOpensAsOverlayOnlyWithTheJournalPrivilege()
        {
            // Without the privilege, the handler is expected to report NotExecutable, fail, create
            // no page and show no popup.
            _journalPrivilege = false;
            Assert.Equal(CommandCanExecuteState.NotExecutable, _handler.CanExecute());
            Assert.Same(CommandResult.Failure, await _handler.ExecuteAsync());
            Assert.Empty(_pagesShown);
            Assert.DoesNotContain("ShowPopup", _windowManager.Calls);

            // The same handler is checked again after the flag flips, so the test expects the
            // privilege to be read at call time, not cached.
            _journalPrivilege = true;
            Assert.Equal(CommandCanExecuteState.Executable, _handler.CanExecute());
            Assert.Same(CommandResult.Success, await _handler.ExecuteAsync());
            // Only the type name of the page is checked, not its contents.
            Assert.Equal("JournalPage", Assert.Single(_pagesShown).GetType().Name);
            Assert.Equal(PopupStyle.Overlay, Assert.Single(_styles));
            Assert.Contains("ShowPopup", _windowManager.Calls);
        }
    }

    /// <summary>
    /// The record's journal behind the licence check, on a replacement of its own (the test changes a
    /// record): a town changed and saved shows in the address's journal with its user and its old and new value.
    /// </summary>
    public class DslViewModelJournalPageTests
    {
        [Fact]
        public async Task AChangedFieldShowsInTheRecordsJournal()
        {
            // Port 0 lets the operating system pick a free port; the actual address is read from
            // IServerAddressesFeature after StartAsync, once the server is bound.
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            // A fresh temporary data directory, removed in the finally block.
            var data = Directory.CreateTempSubdirectory("gw-journal-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                // Each step gives a command and the texts expected after it, in the order a user
                // takes: open the Hoffmann address, edit the town from Berlin to Potsdam, save,
                // then open Journal.
                Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText");
                Shows(host, output, "tap Hoffmann", "Berlin  #fieldWidgetValue.6");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Edit");
                Shows(host, output, "tap Edit", "Berlin  #ValueLabel.6");
                Shows(host, output, "tap #ValueLabelContainer.6", "[field #Value]");
                Shows(host, output, "type #Value Potsdam");
                Shows(host, output, "tap #ValueLabelContainer", "Potsdam  #ValueLabel.5");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                Shows(host, output, "tap Save", "Potsdam  #fieldWidgetValue.6");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Journal");
                // The last step expects the journal caption, the user entry and a row with the
                // field name, the old value and the new value.
                Shows(host, output, "tap Journal", Strings.DataObjectJournalPageCaption, ", anna", "Town | Berlin | Potsdam");
            }
            finally
            {
                // Runs even when a step fails, so the host process is stopped before its data
                // directory is deleted recursively.
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }

    /// <summary>
    /// The app selector layout modifiers (found by their [LayoutModifier] attribute) on this version's display classes: the
    /// compact class (Small, one column) has the one-column selector, where an app opens as a whole new page (PagesToKeep 0);
    /// the wider classes keep the selector beside the app, so the app's intent is left as it is.
    /// </summary>
    public class DslViewModelAppSelectorTests
    {
        [Fact]
        public void AnAppOpensAsAWholePageOnlyOnTheCompactDisplayClass()
        {
            // Both dependencies are fakes with no answers configured.
            var modifier = new AppSelectorInitialAppNavigationModifier(Fake.Fake<INavigationDecisionService>.Create().Instance,
                Fake.Fake<ISpecialInAppReferenceProvider>.Create().Instance);

            // Width 400 with the AppNavigation flag: the intent, built with a last argument of 1,
            // is expected back with PagesToKeep 0 while its id and mode stay the same.
            var onPhone = new NavigationRequest(new IntentDefinition("smartdesign.address.showList", FormState.Read, default, 1), null, null,
                NavigationFlags.AppNavigation);
            modifier.OnBeforeNavigateInTab(null, onPhone, new LayoutInfo { ScreenWidth = 400 });
            Assert.Equal(0, onPhone.Intent.PagesToKeep);
            Assert.Equal("smartdesign.address.showList", onPhone.Intent.Id);
            Assert.Equal(FormState.Read, onPhone.Intent.Mode);

            // For the wider widths Assert.Same demands the very same intent object, so the
            // modifier must neither replace nor copy it.
            foreach (var width in new[] { 700, 1000, 1400 })
            {
                var intent = new IntentDefinition("smartdesign.address.showList", FormState.Read, default, 1);
                var onTablet = new NavigationRequest(intent, null, null, NavigationFlags.AppNavigation);
                modifier.OnBeforeNavigateInTab(null, onTablet, new LayoutInfo { ScreenWidth = width });
                Assert.Same(intent, onTablet.Intent);
            }

            // Without the AppNavigation flag the request is left at PagesToKeep 1 even at width
            // 400; only app navigations are rewritten.
            var withinApp = new NavigationRequest(new IntentDefinition("smartdesign.address.showItem", FormState.Read, default, 1), null, null);
            modifier.OnBeforeNavigateInTab(null, withinApp, new LayoutInfo { ScreenWidth = 400 });
            Assert.Equal(1, withinApp.Intent.PagesToKeep);
        }

        [Fact]
        public void AContainerWhoseFormWasDetachedIsNotReadyUntilItsNextFormHasLoaded()
        {
            var (dispatcher, dispatcherFake) = Fake.Fake<DorvaLin.Core.Framework.Common.Threading.IMainThreadDispatcher>.Create();
            // Invoke runs the dispatched action at once on the calling thread and returns null, so
            // the container's work is done before the assertions.
            dispatcherFake.Answers["Invoke"] = args => { ((Action) args[0])(); return null; };
            var container = new FormContainer(dispatcher, null);
            // A form set with both flags true makes the container ready.
            container.SetForm(new FormViewModel(null, null, null, null, null), true, true);
            Assert.True(container.Ready);

            // The layout modifiers detach a form to move it into another frame, then may give the container another form.
            container.DetachForm();
            // The next form is set with both flags false, which the test treats as a form that has
            // not loaded yet.
            container.SetForm(new FormViewModel(null, null, null, null, null), false, false);

            Assert.False(container.Ready);
        }
    }
    /// <summary>
    /// The tab caption of this version's app selector layout (DisplayedTabCaptionModifier): a new tab that shows the app
    /// selector with an app opened beside it (an in-app's initial navigation) is captioned with the selector's group; once
    /// the user drills into a form from that app, the tab is captioned with the app, taken from the app network.
    /// </summary>
    public class DslViewModelTabCaptionTests
    {
        [Fact]
        public void ANewTabShowsTheSelectorGroupUntilTheUserDrillsIntoTheApp()
        {
            // Group and app get distinct titles and colours, so the assertions can tell which of
            // the two captioned the tab.
            var (group, groupFake) = Fake.Fake<IGroupAppNetworkItem>.Create();
            groupFake.Answers["get_Title"] = args => "Sales";
            groupFake.Answers["get_Icon"] = args => null;
            groupFake.Answers["get_Color"] = args => new DorvaLin.Core.Base.Resource.Color(1, 2, 3);
            var (app, appFake) = Fake.Fake<IAppNetworkItem>.Create();
            appFake.Answers["get_Title"] = args => "Addresses";
            appFake.Answers["get_Icon"] = args => null;
            appFake.Answers["get_Color"] = args => new DorvaLin.Core.Base.Resource.Color(4, 5, 6);
            var (network, networkFake) = Fake.Fake<IAppNetworkItemRepository>.Create();
            // Emulates the out parameter by writing args[1]; it finds the app only for the
            // "smartdesign.address" id and returns false otherwise.
            networkFake.Answers["TryGetInApp"] = args =>
            {
                args[1] = (string) args[0] == "smartdesign.address" ? app : null;
                return args[1] != null;
            };

            var selector = new AppSelectorViewModel(network, null, null, null, null);
            // Group is set through reflection on its property.
            typeof(AppSelectorViewModel).GetProperty(nameof(AppSelectorViewModel.Group)).SetValue(selector, group);
            IFormViewModel selectorForm = new FormViewModel(null, null, null, null, null);
            // The left-column form holds the selector view model; the app form stays empty.
            selectorForm.SetContents(null, selector);
            IFormViewModel appForm = new FormViewModel(null, null, null, null, null);

            // A local captured by the right column's getter, so changing it below changes what the
            // column reports without rebuilding any fake.
            var rightColumnFlags = NavigationFlags.AppNavigation;
            var (rightColumn, rightColumnFake) = Fake.Fake<IFormContainer>.Create();
            rightColumnFake.Answers["get_SourceNavigationFlags"] = args => rightColumnFlags;
            var (frame, frameFake) = Fake.Fake<IFrame>.Create();
            // The frame is a new root-group tab with two columns: column 0 shows the selector
            // form, column 1 is the main column, holds the right column container and belongs to
            // the address app.
            frameFake.Answers["get_SourceNavigationFlags"] = args => NavigationFlags.NewTabNavigation | NavigationFlags.RootGroupNavigation;
            frameFake.Answers["get_ColumnCount"] = args => 2;
            frameFake.Answers["GetFormContainer"] = args => (int) args[0] == 1 ? rightColumn : null;
            frameFake.Answers["GetForm"] = args => (int) args[0] == 0 ? selectorForm : appForm;
            frameFake.Answers["get_MainColumn"] = args => 1;
            frameFake.Answers["get_AppId"] = args => "smartdesign.address";
            var (tab, tabFake) = Fake.Fake<ITab>.Create();
            tabFake.Answers["get_CurrentFrame"] = args => frame;

            var modifier = new DisplayedTabCaptionModifier(null, network, null);

            // While the right column still carries AppNavigation, the caption is expected to come
            // from the selector's group.
            var caption = modifier.ResolveTabCaption(tab, null);
            Assert.Equal("Sales", caption.Title);
            Assert.Equal(new DorvaLin.Core.Base.Resource.Color(1, 2, 3), caption.Color);

            // Clearing the flags stands for the user drilling into a form, after which the caption
            // is expected from the app found through the network lookup.
            rightColumnFlags = NavigationFlags.None;
            caption = modifier.ResolveTabCaption(tab, null);
            Assert.Equal("Addresses", caption.Title);
            Assert.Equal(new DorvaLin.Core.Base.Resource.Color(4, 5, 6), caption.Color);
        }
    }
}
