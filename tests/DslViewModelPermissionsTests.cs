/*
 * Tests the permission widgets from several sides. The external read list sorts only address and
 * e-mail owners by invitation state and then caption. ChangeMassDataSectionCommandHandler is
 * driven through a hand-written context item, because that interface cannot be proxied. TortaVel's
 * participant, selector and owners view models are built with mostly null dependencies and Fake
 * proxies for the few services they touch. Two end-to-end tests then answer an invitation and move
 * an owner to another right against their own server replacement, checking that the saved record
 * reopens with the change. The proxies come from the Fake helper, whose Answers entries are keyed
 * by method name; property getters appear as get_ names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Command.Handler;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Decision;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Validation;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External.Lists;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Widget.Command;
using LorleRix.DomainEntity;
using Xunit;
using Fake = DorvaLin.Tests.DslViewModelAddressDuplicateCheckTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The external permissions read list as GwPermissionWidgetViewModelFactory builds it beside the internal
    /// widget: only the external owners (addresses, e-mail addresses), open invitations first, in
    /// PermissionItemViewModelComparer's order of invitation states, captions ignoring case within a state.
    /// </summary>
    public class DslViewModelPermissionListTests
    {
        /// <summary>
        /// Subclass that makes the protected UpdateContent callable; the base gets null for its
        /// first parameter and accepts only the two external owner types.
        /// </summary>
        private sealed class ReadList : ExternalPermissionListReadViewModel
        {
            public ReadList() : base(null, new[] { CoreExternalPermissionOwnerType.Address, CoreExternalPermissionOwnerType.EmailAddress })
            {
            }

            /// <summary>
            /// Passes the entries to UpdateContent, which filters and sorts them into Items.
            /// </summary>
            public void Show(IReadOnlyCollection<ICoreExternalPermissionEntry> entries) => UpdateContent(entries);
        }

        /// <summary>
        /// Each owner's e-mail address is derived from its name, so the entries differ only in
        /// type, name and invitation status.
        /// </summary>
        private static ICoreExternalPermissionEntry Owner(SyncPermissionOwnerType type, string name, InvitationStatus status)
            => new CoreExternalPermissionEntry(new SyncPermissionOwner(type, name, name + "@example.org", status, true));

        [Fact]
        public void ReadListShowsExternalOwnersWithOpenInvitationsFirst()
        {
            var list = new ReadList();

            // Eight entries go in and six come out: the user and the resource are not external
            // types.
            list.Show(new[]
            {
                Owner(SyncPermissionOwnerType.EmailAddress, "bob", InvitationStatus.Accept),
                Owner(SyncPermissionOwnerType.Address, "Zed", InvitationStatus.NoResponseReceived),
                Owner(SyncPermissionOwnerType.EmailAddress, "al", InvitationStatus.Organizer),
                Owner(SyncPermissionOwnerType.EmailAddress, "carl", InvitationStatus.Decline),
                Owner(SyncPermissionOwnerType.User, "Uma", InvitationStatus.NoResponseReceived),
                Owner(SyncPermissionOwnerType.Address, "dan", InvitationStatus.Uninvite),
                Owner(SyncPermissionOwnerType.EmailAddress, "anna", InvitationStatus.NoResponseReceived),
                Owner(SyncPermissionOwnerType.Resource, "Room", InvitationStatus.Accept),
            });

            // No response (the open requests), uninvited (marked for removal), declined, accepted, then any
            // other state (the organizer); users and resources belong to the internal widget.
            Assert.Equal(new[] { "anna", "Zed", "dan", "carl", "bob", "al" }, list.Items.Select(item => item.Caption).ToArray());
        }
    }

    /// <summary>
    /// ChangeMassDataSectionCommandHandler: a list with one section has nothing to switch to (not executable,
    /// fails, shows nothing); with several it shows one entry per section, and choosing one switches the list.
    /// </summary>
    public class DslViewModelPermissionHandlersTests
    {
        /// <summary>A mass-data list with sections (018's interface has internal members, so no DispatchProxy).</summary>
        private sealed class SectionsItem : IMassDataContextItemWithSections
        {
            /// <summary>
            /// Shared with Create's caller, so each SetSectionAsync call can be checked afterwards.
            /// </summary>
            private readonly List<MassDataSection> _switched;

            public SectionsItem(IEnumerable<MassDataSection> sections, List<MassDataSection> switched)
            {
                AvailableSections = sections;
                _switched = switched;
            }

            public IEnumerable<MassDataSection> AvailableSections { get; }
            /// <summary>
            /// The last section switched to, or null before any switch.
            /// </summary>
            public MassDataSection CurrentSection => _switched.LastOrDefault();
            /// <summary>
            /// Records the chosen section and completes at once, so the command sees the switch as
            /// finished.
            /// </summary>
            public Task SetSectionAsync(MassDataSection section)
            {
                _switched.Add(section);
                return Task.CompletedTask;
            }

            /// <summary>
            /// Empty add and remove accessors drop every subscription; the handler under test needs
            /// no events.
            /// </summary>
            public event System.EventHandler SectionChanging { add { } remove { } }
            public event System.EventHandler SectionChanged { add { } remove { } }
            public event System.EventHandler CaptionChanged { add { } remove { } }
            public event System.EventHandler MessageChanged { add { } remove { } }
            public event MassDataChangedEventHandler MassDataChanged { add { } remove { } }
            public event ContextItemChangeDetectedEventHandler ChangeDetected { add { } remove { } }
            public event DorvaLin.Core.Framework.Context.ContextErrorEventHandler BackgroundError { add { } remove { } }
            /// <summary>
            /// The remaining members return null or do nothing; the handler reads only the sections
            /// and the section switch.
            /// </summary>
            public DorvaLin.Core.Framework.Data.Summaries.SummaryConfiguration SummaryConfiguration => null;
            public IReadOnlyList<DorvaLin.Core.Framework.Data.ColumnConfiguration> ColumnConfigurations => null;
            public string Caption => null;
            public bool Loaded => true;
            public DorvaLin.Core.Framework.Data.ICoreMassData MassData => null;
            public DorvaLin.Core.Framework.Data.ICoreDataObject SelectedDataObject => null;
            public MassDataMessage Message => null;
            public DorvaLin.Core.DSL.Model.Context.Item.ContextItemDefinition Definition => null;
            public IContextItem ImportSource => null;
            public DorvaLin.Core.Framework.Common.Progress.IProgressTracker ProgressTracker => null;
            public Task SelectDataObjectAsync(DorvaLin.Core.Framework.Data.ICoreDataObject coreDataObject) => Task.CompletedTask;
            public void ResetDataObjectSelection() { }
            public Task InitializeColumnsAsync() => Task.CompletedTask;
            public void Reset() { }
            public Task CheckForChangesAsync() => Task.CompletedTask;
            public Task LoadAsync() => Task.CompletedTask;
            public Task ReloadAsync() => Task.CompletedTask;
            public void AbortLoading() { }
            /// <summary>
            /// These are implemented explicitly because they belong to IContextItem itself.
            /// </summary>
            void IContextItem.AttachToContext(DorvaLin.Core.Framework.Context.IParentContextReference parentContext) { }
            void IContextItem.DetachFromContext(DorvaLin.Core.Framework.Context.IParentContextReference parentContext) { }
            Task IContextItem.LoadInitialAsync(DorvaLin.Core.Framework.Context.IParentContextReference parentContext) => Task.CompletedTask;
        }

        /// <summary>
        /// Builds the handler on a context whose source object is the sections item, and returns
        /// lists that record the popups created and the sections switched to.
        /// </summary>
        private static (ChangeMassDataSectionCommandHandler Handler, List<object> Popups, List<MassDataSection> Switched) Create(params MassDataSection[] sections)
        {
            var popups = new List<object>();
            var switched = new List<MassDataSection>();

            var item = new SectionsItem(sections, switched);

            var (context, contextFake) = Fake.Fake<ICommandExecutionContext>.Create();
            // Writing args[0] fills the out parameter, so TryGetSourceObject hands back the
            // sections item and returns true.
            contextFake.Answers["TryGetSourceObject"] = args => { args[0] = item; return true; };
            contextFake.Answers["get_SourceForm"] = args => null;
            contextFake.Answers["get_SourceWidget"] = args => null;

            var (popupFactory, popupFactoryFake) = Fake.Fake<IPopupViewModelFactory>.Create();
            // Each widget passed to CreateFromWidget is recorded; the popup itself is null, and
            // ShowPopup accepts it without doing anything.
            popupFactoryFake.Answers["CreateFromWidget"] = args => { popups.Add(args[0]); return null; };
            var (windowManager, windowFake) = Fake.Fake<IWindowManager>.Create();
            windowFake.Answers["ShowPopup"] = args => null;

            var handler = new ChangeMassDataSectionCommandHandler(popupFactory, windowManager);
            // The state must be set before CanExecute or ExecuteAsync, which read the source
            // object from the context.
            handler.SetState(context, null);
            return (handler, popups, switched);
        }

        [Fact]
        public async Task OneSectionIsNothingToSwitchTo()
        {
            var (handler, popups, _) = Create(new MassDataSection("Open"));

            // A single section is reported as not executable.
            Assert.Equal(CommandCanExecuteState.NotExecutable, handler.CanExecute());
            // Executing anyway returns the shared Failure result and opens no popup.
            Assert.Same(CommandResult.Failure, await handler.ExecuteAsync());
            Assert.Empty(popups);
        }

        [Fact]
        public async Task ChoosingASectionOfThePickerSwitchesTheList()
        {
            var open = new MassDataSection("Open");
            var done = new MassDataSection("Done");
            var (handler, popups, switched) = Create(open, done);

            Assert.Equal(CommandCanExecuteState.Executable, handler.CanExecute());
            // With two sections the command runs, succeeds and offers a picker.
            Assert.Same(CommandResult.Success, await handler.ExecuteAsync());

            // The popup widget is a command list with one command per section, in the order the
            // sections were given.
            var list = Assert.IsType<CommandListViewModel>(Assert.Single(popups));
            Assert.Equal(new[] { "Open", "Done" }, list.Commands.Select(command => command.Caption).ToArray());
            // Running the second command switches to "Done" and to nothing else.
            await ((IAsyncCommand) list.Commands[1].ExecuteCommand).ExecuteAsync(null);
            Assert.Equal(new[] { done }, switched);
        }
    }

    /// <summary>
    /// TortaVel's participant list (TortaVelPermissionWidgetViewModelFactory builds it for appointments): a chosen user becomes a
    /// participant - the PARTICIPANT role with full access (the right the selector offered the owners for, and what every other
    /// participant of this version gets), as the row sent to the server says - which the participant list handles and the
    /// owner lists don't. The selector lists a disabled owner only while it is chosen, so one chosen before stays there to
    /// be seen and removed. Its owners widget, loaded readonly in the edit form, becomes editable once Readonly is cleared.
    /// </summary>
    public class DslViewModelTortaVelParticipantsTests
    {
        [Fact]
        public void ChosenUserBecomesAParticipantNotAnOwner()
        {
            // The decision is built with a null argument; the calls below work without it.
            var decision = new TortaVelPermissionDecision(null);
            var (delayedExecutors, delayedFake) = Fake.Fake<VelreRa.Util.IDelayedExecutorFactory>.Create();
            // Every delayed executor the view models ask for is a fresh fake with no answers.
            delayedFake.Answers["CreateDelayedExecutor"] = args => Fake.Fake<VelreRa.Util.IDelayedExecutor>.Create().Instance;
            // Only the validator, the decision and the delayed executor factory are real; every
            // other dependency is null.
            var participants = new TortaVelParticipantsViewModel(null, null, null, null, null, null, new TortaVelPermissionValidator(decision, null), null,
                decision, null, null, delayedExecutors, null, null, null);
            // The GUID is built by casting its hex string.
            var user = new UserObject { GGUID = (GUID) "0123456789ABCDEF0123456789ABCDEF", DisplayName = "Anna" };

            // Turns a selector entry for the user, passed with false, into a new permission row.
            var permission = participants.CreatePermissionFor(new PermissionSelectorItemViewModel(user, false, null));

            Assert.Equal(user.GGUID, permission.RightOwnerGguid);
            Assert.True(permission.HasRole("PARTICIPANT"));
            Assert.True(participants.IsHandledByMe(permission));
            // The decision does not count the row as an owner, so only the participant list claims
            // it.
            Assert.False(decision.IsPermissionOwner(permission));

            // The row is serialized with Json.NET, and the test reads the ROLE and ACCESSRIGHT
            // keys from the result.
            var row = Newtonsoft.Json.Linq.JObject.FromObject(permission);
            Assert.Equal("PARTICIPANT", (string) row["ROLE"]);
            Assert.Equal((int) DataObjectTypePermission.FULL_ACCESS, (int) row["ACCESSRIGHT"]);
            // The access right written equals the right of the participant list's own AccessRight,
            // which is full access.
            Assert.Equal((int) participants.AccessRight.PermissionRight, (int) row["ACCESSRIGHT"]);
        }

        [Fact]
        public async Task ADisabledOwnerChosenBeforeStaysInTheSelector()
        {
            var (delayedExecutors, delayedFake) = Fake.Fake<VelreRa.Util.IDelayedExecutorFactory>.Create();
            delayedFake.Answers["CreateDelayedExecutor"] = args => Fake.Fake<VelreRa.Util.IDelayedExecutor>.Create().Instance;
            var (config, configFake) = Fake.Fake<IParticipantSelectorConfig>.Create();
            // ShowAllPublic is false, so the page does not list every public owner.
            configFake.Answers["get_ShowAllPublic"] = args => false;
            // A disabled user that is already chosen, because its GGUID is in the list of chosen
            // ids passed to the page.
            var former = new UserObject { GGUID = (GUID) "0123456789ABCDEF0123456789ABCDE0", DisplayName = "Carl", Oid = 7, Enabled = false };
            var page = new PermissionSelectorPageViewModel(false, null, new[] { former.GGUID }, new ImmediateDispatcher(),
                new[] { new PermissionSelectorItemViewModel(former, false, null) }, null, config, delayedExecutors, null, null, null);

            // ApplyContext with null fills Items from the given entries.
            await page.ApplyContext(null);

            // The disabled user remains as the only item, shown as selected so it can be removed.
            Assert.True(Assert.Single(page.Items).IsSelected);
        }

        [Fact]
        public async Task OwnersWidgetLoadedReadonlyInEditModeBecomesEditable()
        {
            var decision = new TortaVelPermissionDecision(null);
            var (delayedExecutors, delayedFake) = Fake.Fake<VelreRa.Util.IDelayedExecutorFactory>.Create();
            delayedFake.Answers["CreateDelayedExecutor"] = args => Fake.Fake<VelreRa.Util.IDelayedExecutor>.Create().Instance;
            var (strings, stringsFake) = Fake.Fake<DorvaLin.Core.Base.Resource.Strings.IAppSpecificStrings>.Create();
            // Only the private caption string is answered.
            stringsFake.Answers["get_PermissionOwnersWidgetPrivate"] = args => "Private";
            var lists = new List<PermissionOwnersListByRightViewModel>();
            // The factory lambda records every by-right list the owners widget creates, so the
            // test can inspect their Readonly state.
            var owners = new TortaVelPermissionOwnersViewModel(
                new PermissionOwnersListViewModel(null, null, null, null, null, delayedExecutors, null, null, null, null),
                right =>
                {
                    lists.Add(new PermissionOwnersListByRightViewModel(null, null, null, null, null, null, new TortaVelPermissionValidator(decision, null),
                        null, decision, null, null, delayedExecutors, null, null, right, null));
                    return lists.Last();
                },
                new DorvaLin.Core.DSL.ViewModel.Widget.MessageViewModel(),
                new DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ForeignEdit.ForeignEditPermissionFieldViewModel(null, null, null, null, null, null, null, null, null),
                strings, decision) { Mode = DorvaLin.Core.DSL.Model.Form.FormState.Edit, Readonly = true };

            // Loading runs on a context built from nulls while the widget is still read-only in
            // edit mode.
            await owners.LoadInitialAsync(new DorvaLin.Core.Framework.Context.Context(null, null, null, null));
            // Clearing Readonly must pass down to every by-right list already created.
            owners.Readonly = false;

            // Loading created two by-right lists, and neither stays read-only.
            Assert.Equal(2, lists.Count);
            Assert.All(lists, list => Assert.False(list.Readonly));
        }
    }

    /// <summary>
    /// Behind the licence check: an appointment that invites anna shows its permissions widget with the invitation's
    /// answers; accepting saves it, so the record opened again asks no more. It changes the appointment, so it runs on its own
    /// CRM server replacement.
    /// </summary>
    public class DslViewModelPermissionInvitationTests
    {
        [Fact]
        public async Task AnInvitationIsAnsweredAndSaved()
        {
            // The same link opens the invited appointment both before and after answering.
            const string Workshop = "link gw-mobile://type/APPOINTMENT/B2000000000000000000000000000003";
            // The accept label comes from the string resources, so the test follows the current
            // translation.
            var accept = DorvaLin.Core.Base.Resource.Strings.Strings.PermissionInvitationStatusAcceptedListTitle;
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            // The server listens on a port the system picked, read back from its address feature.
            var address = new System.Uri(Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions.GetRequiredService<Microsoft.AspNetCore.Hosting.Server.IServer>(server.Services)
                .Features.Get<Microsoft.AspNetCore.Hosting.Server.Features.IServerAddressesFeature>().Addresses.First());
            var data = System.IO.Directory.CreateTempSubdirectory("gw-permissions-").FullName;
            var output = new System.Text.StringBuilder();
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                // The invitation is still open, so an accept button shows under the permissions
                // caption.
                AndroidGwStartTests.Shows(host, output, Workshop, "Workshop planning", "#permissionsCaption", "[button ] " + accept);
                // Tapping accept answers the invitation and saves the appointment.
                AndroidGwStartTests.Shows(host, output, "tap " + accept);
                // Opening another appointment in between makes the next open load the record
                // again.
                AndroidGwStartTests.Shows(host, output, "link gw-mobile://type/APPOINTMENT/B2000000000000000000000000000001", "Offer meeting Hoffmann");
                AndroidGwStartTests.Shows(host, output, Workshop, "Workshop planning", "#permissionsCaption");
                // Only the output after the last opening is searched, so the earlier accept button
                // does not count.
                Assert.DoesNotContain(accept, output.ToString().Substring(output.ToString().LastIndexOf("Workshop planning")));
            }
            finally
            {
                host.Kill();
                System.IO.Directory.Delete(data, true);
            }
        }
    }

    /// <summary>
    /// Behind the licence check, on its own replacement: the record opened from its link lists the appointment's owners (as a
    /// record form, in the content style that the owners list's read view is for); the edit form lists them under their rights; Ben,
    /// chosen under full access in the selector, moves there, and the record saved and opened again shows him there.
    /// </summary>
    public class DslViewModelPermissionRightsTests
    {
        [Fact]
        public async Task ARightChangedInTheEditFormIsSaved()
        {
            // The appointment whose owners are edited; the test opens it twice.
            const string Offer = "link gw-mobile://type/APPOINTMENT/B2000000000000000000000000000001";
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new System.Uri(Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions.GetRequiredService<Microsoft.AspNetCore.Hosting.Server.IServer>(server.Services)
                .Features.Get<Microsoft.AspNetCore.Hosting.Server.Features.IServerAddressesFeature>().Addresses.First());
            var data = System.IO.Directory.CreateTempSubdirectory("gw-permissions-").FullName;
            var output = new System.Text.StringBuilder();
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                // The record form lists both owners as the third and fourth main texts.
                AndroidGwStartTests.Shows(host, output, Offer, "Offer meeting Hoffmann", "Anna Berger  #itemMainText.3", "Ben Keller  #itemMainText.4");
                AndroidGwStartTests.Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Edit  #itemMainText");
                // The edit form groups the owners by right; the second owner is under a group
                // captioned with the read right.
                AndroidGwStartTests.Shows(host, output, "tap Edit", "Anna Berger  #itemMainText", "by read  #permissionsCaption.3", "Ben Keller  #itemMainText.3");
                // The add button opens the selector, where the second owner is the seventh entry
                // and its checkbox is still clear.
                AndroidGwStartTests.Shows(host, output, "tap form_edit_PermissionOwnersListByRight_add", "Ben Keller  #itemMainText.7", "[ ] #selected.3");
                AndroidGwStartTests.Shows(host, output, "tap #selected.3", "[x] #selected.3");
                // After OK the second owner moves up to the second entry, under full access.
                AndroidGwStartTests.Shows(host, output, "tap Dialog OK button", "Ben Keller  #itemMainText.2");
                AndroidGwStartTests.Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                // Saving returns to the record form.
                AndroidGwStartTests.Shows(host, output, "tap Save", "Offer meeting Hoffmann  #fieldWidgetValue");
                // Opening another appointment in between makes the next open load the saved record
                // again.
                AndroidGwStartTests.Shows(host, output, "link gw-mobile://type/APPOINTMENT/B2000000000000000000000000000003", "Workshop planning  #fieldWidgetValue");
                AndroidGwStartTests.Shows(host, output, Offer, "Offer meeting Hoffmann  #fieldWidgetValue");
                AndroidGwStartTests.Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Edit  #itemMainText");
                // After reopening, the second owner is still the second entry of the edit form.
                AndroidGwStartTests.Shows(host, output, "tap Edit", "Anna Berger  #itemMainText", "Ben Keller  #itemMainText.2");
                // No read-right group appears after the last Edit tap, so no owner is left under
                // that right.
                Assert.DoesNotContain("by read", output.ToString().Substring(output.ToString().LastIndexOf("> tap Edit")));
            }
            finally
            {
                host.Kill();
                System.IO.Directory.Delete(data, true);
            }
        }
    }
}
