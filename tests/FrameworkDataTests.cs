/*
 * Tests for the data objects that CoreDataObjectFactory builds, and for the services around them:
 * editing clones and their field events, saving through the repository and its handlers,
 * permission owners, invitation states, navigation decisions, validation, formatted text, query
 * filters and array values. Each test builds its own definitions repository and collaborators, so
 * no state is shared between tests. The collaborators are small sealed classes that implement one
 * interface with fixed answers, plus DispatchProxy subclasses that answer calls by reflection.
 * SavingBackend stores what an update sends and returns it when the record is read again. Nothing
 * and FeaturesOff fill in the services that a test does not look at.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Primary;
using DorvaLin.Core.DSL.ViewModel.Data.Saver.Progress;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Data.Saver;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Metadata.PermissionOwner;
using LorleRix.Backend.Services.Permission;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The data objects of DorvaLin.Core.Framework as CoreDataObjectFactory builds them: a record
    /// cloned for editing wraps a SavingDataObject, and a field value set on it goes through the
    /// field's handler into that SavingDataObject, which a save then sends.
    /// </summary>
    public class FrameworkDataTests
    {
        // No app constructs: no virtual fields, listeners or suggestion providers.
        private sealed class NoVirtualFields : IVirtualFieldHandlerRepository
        {
            /// <summary>
            /// Leaves the definitions as they are, and returns no handler for any object type or
            /// field.
            /// </summary>
            public void ExtendObjectTypeDefinitions(IReadOnlyDictionary<ObjectTypeName, ObjectTypeDefinition> objectTypeDefinitions) { }
            public IVirtualFieldHandler GetFieldHandler(ObjectTypeName objectTypeName, FieldName fieldName) => null;
            /// <summary>
            /// Both overloads report no dependent fields, whether they are asked about one field or
            /// many.
            /// </summary>
            public IEnumerable<FieldName> ResolveDependentFields(ObjectTypeName objectTypeName, FieldName fieldName) => Enumerable.Empty<FieldName>();
            public IEnumerable<FieldName> ResolveDependentFields(ObjectTypeName objectTypeName, IEnumerable<FieldName> fields) => Enumerable.Empty<FieldName>();
        }

        /// <summary>
        /// The arguments are positional and follow the parameter order of the CoreDataObjectFactory
        /// constructor, so a change to that order or count breaks this call.
        /// CreateFactoryWithHandlerServices avoids this by matching arguments by parameter type.
        /// </summary>
        private static ICoreDataObjectFactory CreateFactory(ObjectTypeDefinitionRepository definitions)
        {
            // Services that creating a record and setting a database field do not reach are null.
            return new CoreDataObjectFactory(null, new NoVirtualFields(), definitions, null, new NoListeners(), null, null, new NoSuggestions(),
                null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
        }

        /// <summary>
        /// The stored DataObject stands for the loaded record. Create wraps it and CloneForEditing
        /// gives the editable copy. The last assertion shows that the edit reaches only the wrapped
        /// saving object and leaves the stored object unchanged.
        /// </summary>
        [Fact]
        public void FieldChangeOnAnEditingRecordRaisesItsEventsAndIsWrittenToTheSavingDataObject()
        {
            var definitions = new ObjectTypeDefinitionRepository();
            // Registers ADDRESS as a stub type. The bool that TryGetObjectType returns is ignored,
            // so if the lookup failed, address would be null.
            definitions.ConfigureStubObjectTypeDefinitions(new ObjectTypeName[] { "ADDRESS" });
            definitions.TryGetObjectType("ADDRESS", out ObjectType address);
            var factory = CreateFactory(definitions);

            var stored = new DataObject((ObjectTypeName) "ADDRESS");
            stored.SetField("NAME", "Old Name");
            var record = factory.CloneForEditing(factory.Create(stored, address));
            var field = record["NAME"];

            // The handlers are attached before SetValue so that they capture the single change.
            // Assert.Single below then checks that exactly one event of each kind was raised.
            var fieldEvents = new List<ValueChangedEventArgs>();
            var recordEvents = new List<CoreDataObjectFieldValuesChangedEventArgs>();
            field.ValueChanged += (sender, eventArgs) => fieldEvents.Add(eventArgs);
            record.FieldValuesChanged += (coreDataObject, eventArgs) => recordEvents.Add(eventArgs);

            field.SetValue("New Name");

            Assert.Equal("New Name", field.GetValue<string>());
            Assert.Equal("NAME", (string) Assert.Single(fieldEvents).FieldName);
            Assert.Contains((FieldName) "NAME", Assert.Single(recordEvents).ChangedFieldNames);
            // Only an editing clone wraps a SavingDataObject. The field is dirty there and holds
            // the new value, which is what a later save sends.
            Assert.True(record.TryGetWrappedSavingDataObject(out var saving));
            Assert.True(saving.IsFieldDirty("NAME"));
            Assert.Equal("New Name", saving.GetField<string>("NAME"));
            Assert.Equal("Old Name", stored.GetField<string>("NAME"));
        }
    
        [Fact]
        public void ParticipantInvitationStatesMapBetweenTheSyncPermissionAndTheClientStates()
        {
            // Builds an external permission entry from an email-address sync owner with the given
            // backend status, and reads back the client status that the entry derives from it.
            CorePermissionInvitationStatus StatusOf(InvitationStatus backendStatus)
                => new CoreExternalPermissionEntry(new SyncPermissionOwner(SyncPermissionOwnerType.EmailAddress, "Ann", "ann@example.org", backendStatus, true)).InvitationStatus;

            // Accept and UserAccept both map to Accepted, so the mapping from backend to client is
            // many-to-one and cannot be inverted on its own.
            Assert.Equal(CorePermissionInvitationStatus.Accepted, StatusOf(InvitationStatus.Accept));
            Assert.Equal(CorePermissionInvitationStatus.Accepted, StatusOf(InvitationStatus.UserAccept));
            Assert.Equal(CorePermissionInvitationStatus.Declined, StatusOf(InvitationStatus.UserDecline));
            Assert.Equal(CorePermissionInvitationStatus.NoResponse, StatusOf(InvitationStatus.NoResponseReceived));
            Assert.Equal(CorePermissionInvitationStatus.Uninvited, StatusOf(InvitationStatus.Uninvite));
            Assert.Equal(CorePermissionInvitationStatus.Unknown, StatusOf(InvitationStatus.Unknown));

            // The user's own answers go back as the User values; the other states as the plain ones.
            Assert.Equal(InvitationStatus.UserDecline, CorePermissionInvitationStatus.Declined.ToBackendUserInvitationStatus());
            // The same client value Declined goes back as two different backend values, depending
            // on which conversion method is called.
            Assert.Equal(InvitationStatus.Decline, CorePermissionInvitationStatus.Declined.ToBackendInvitationStatus());
            Assert.Equal(InvitationStatus.NoResponseReceived, CorePermissionInvitationStatus.NoResponse.ToBackendUserInvitationStatus());
            Assert.Equal(InvitationStatus.Uninvite, CorePermissionInvitationStatus.Uninvited.ToBackendInvitationStatus());
        }
    
        /// <summary>
        /// An in-memory owner source. The "all" and "accessible" queries return the same Users or
        /// Groups list and ignore the object type. Resources are always a new empty list, and group
        /// and permission lookups are empty.
        /// </summary>
        private sealed class ServerOwners : DorvaLin.Core.Framework.Metadata.PermissionOwner.IPermissionOwnerRepository
        {
            public PermissionOwnerList<UserObject> Users { get; } = new PermissionOwnerList<UserObject>();
            public PermissionOwnerList<GroupObject> Groups { get; } = new PermissionOwnerList<GroupObject>();

            /// <summary>
            /// Task.FromResult hands back the very list instance that the test fills, so additions
            /// made before InitializeAsync are what the repository reads.
            /// </summary>
            public Task<PermissionOwnerList<UserObject>> GetAllUsers() => Task.FromResult(Users);
            public Task<PermissionOwnerList<UserObject>> GetAccessibleUsers(ObjectTypeName objectTypeName) => Task.FromResult(Users);
            public Task<PermissionOwnerList<GroupObject>> GetAllGroups() => Task.FromResult(Groups);
            public Task<PermissionOwnerList<GroupObject>> GetAccessibleGroups(ObjectTypeName objectTypeName) => Task.FromResult(Groups);
            public Task<PermissionOwnerList<ResourceObject>> GetAllResources() => Task.FromResult(new PermissionOwnerList<ResourceObject>());
            public Task<PermissionOwnerList<ResourceObject>> GetAccessibleResources(ObjectTypeName objectTypeName) => GetAllResources();
            public Task<IEnumerable<GroupObject>> GetAllGroupsForPermissionOwner(IPermissionObject permissionObject) => Task.FromResult(Enumerable.Empty<GroupObject>());
            public Task<IEnumerable<IPermissionObject>> GetAssociatedPermissionObjects(IEnumerable<LorleRix.DomainEntity.Permission> permissions) => Task.FromResult(Enumerable.Empty<IPermissionObject>());
            public Task InitializePermissionOwners() => Task.CompletedTask;
        }

        [Fact]
        public async Task PermissionOwnersComeWithTheirGroupsAndMembersAndTheAllUsersGroupStandsForAllUsers()
        {
            var server = new ServerOwners();
            // Groups and users are linked only by GGUID strings. The group with Oid -8 is the one
            // that the test later expects the repository to report as the all-users owner.
            var sales = new GroupObject { Oid = 5, GGUID = "11111111111111111111111111111111", DisplayName = "Sales" };
            var allUsers = new GroupObject { Oid = -8, GGUID = "22222222222222222222222222222222", DisplayName = "All users" };
            var ann = new UserObject { Oid = 1, GGUID = "33333333333333333333333333333333", DisplayName = "Ann" };
            // The user lists the sales group's GGUID as a direct super group. The repository has
            // to resolve this into AllGroups on the user and DirectMembers on the group.
            ann.DirectSuperGroups.Add(sales.GGUID);
            server.Users.Add(ann);
            server.Groups.Add(sales);
            server.Groups.Add(allUsers);
            ICorePermissionOwnerRepository repository = new CorePermissionOwnerRepository(server, new OpenBackendPermissionHandler(null), null);

            // Before InitializeAsync, GetAll is empty, which shows that the repository does not
            // read the server until it is initialized.
            Assert.Empty(repository.GetAll());
            await repository.InitializeAsync();

            Assert.True(repository.GetAll(CorePermissionOwnerType.User).TryGetByGuid(ann.GGUID, out var annOwner));
            Assert.Equal("Sales", Assert.Single(annOwner.AllGroups).DisplayName);
            Assert.True(repository.GetAll(CorePermissionOwnerType.Group).TryGetById(5, out var salesOwner));
            // Assert.Same checks that the group's member is the very owner instance found by the
            // user lookup, not a second object for the same user.
            Assert.Same(annOwner, Assert.Single(salesOwner.DirectMembers));
            var allUsersOwner = repository.GetAllOfTypeOwner(CorePermissionOwnerType.User);
            // The all-of-type owner for users is the group with id -8. Its AllOfTypeOwner flag is
            // set, while an ordinary user's flag is not.
            Assert.Equal(-8, allUsersOwner.Id);
            Assert.True(allUsersOwner.AllOfTypeOwner);
            Assert.False(annOwner.AllOfTypeOwner);
        }

        [Fact]
        public async Task OwnerListWhoseDownloadFailedIsDownloadedAgainOnTheNextCall()
        {
            // Fake<T>.Create returns the proxy, which the code under test uses, and its fake,
            // whose Answers are keyed by member name. Property getters appear under their get_
            // names.
            var (backend, backendFake) = DslViewModelAddressDuplicateCheckTests.Fake<LorleRix.Backend.IBackend>.Create();
            var downloads = 0;
            // The pre-increment makes the condition true only on the first call. That call gets a
            // faulted task with NoConnectionException, and each later call gets a list holding one
            // user.
            backendFake.Answers["GetUsers"] = _ => ++downloads == 1
                ? Task.FromException<PermissionOwnerList<UserObject>>(new LorleRix.Backend.Exceptions.NoConnectionException(null))
                : Task.FromResult(new PermissionOwnerList<UserObject> { new UserObject { GGUID = "33333333333333333333333333333333", DisplayName = "Ann" } });
            var (perType, perTypeFake) = DslViewModelAddressDuplicateCheckTests.Fake<IFeature>.Create();
            // The per-object-type feature reports that it is unavailable, and the feature set
            // returns that feature for PermissionOwnersByObjectTypeFeature.
            perTypeFake.Answers["get_IsAvailable"] = _ => false;
            var (features, featuresFake) = DslViewModelAddressDuplicateCheckTests.Fake<IFeatureSet>.Create();
            featuresFake.Answers["get_PermissionOwnersByObjectTypeFeature"] = _ => perType;
            // A fresh SessionAwareCacheManager backs the owner cache, so nothing cached by other
            // tests can answer the first call.
            var repository = new PermissionOwnerRepository(backend, new PermissionOwnerCache(new DorvaLin.Core.Base.Backend.Caching.SessionAwareCacheManager()), null, features);

            // The first download fails (the connection drops once); the next call asks the server again.
            Assert.Empty(await repository.GetAllUsers());
            // The first call returned an empty list rather than throwing. This second call
            // downloads again (downloads becomes 2) and gets the user, which shows that the failed
            // result was not kept in the cache.
            Assert.Equal("Ann", Assert.Single(await repository.GetAllUsers()).DisplayName);
        }

        /// <summary>
        /// The backend as the saving handler and the loader call it: an update stores the record
        /// with a new ETag, and the stored record is read back.
        /// </summary>
        public class SavingBackend : DispatchProxy
        {
            /// <summary>
            /// Sent is the saving object passed to UpdateDataObject. SentETag copies its ETag at
            /// call time, so the test sees the ETag the update was sent with, whatever later
            /// happens to that object. Stored is the record as the server keeps it.
            /// </summary>
            public ISavingDataObject Sent;
            public string SentETag;
            public DataObject Stored;

            /// <summary>
            /// Calls are dispatched by method name only, so overloads of one name share a branch.
            /// Any other backend method throws NotSupportedException, which makes a save path that
            /// reaches an unexpected call fail the test.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                switch (targetMethod.Name)
                {
                    case nameof(LorleRix.Backend.IBackend.UpdateDataObject):
                        Sent = (ISavingDataObject) args[0];
                        SentETag = Sent.ETag;
                        // The stored copy takes every field that was sent and gets the new ETag
                        // etag-2. The returned DataObjectTag carries the type, the sent GGUID and
                        // that new ETag back to the saver.
                        Stored = new DataObject(Sent.ObjectTypeName) { ETag = "etag-2" };
                        foreach (var field in Sent.Fields)
                            Stored.SetField(field.Key, field.Value);
                        return Task.FromResult(new DataObjectTag(Sent.ObjectTypeName, Sent.GGUID, Stored.ETag));
                    case nameof(LorleRix.Backend.IBackend.GetDataObject):
                        // Returns Stored whatever the arguments are. Before any update, Stored is
                        // null.
                        return Task.FromResult<IDataObject>(Stored);
                }
                throw new System.NotSupportedException(targetMethod.Name);
            }
        }

        /// <summary>Every feature (of the app or the server) is off.</summary>
        public class FeaturesOff : DispatchProxy
        {
            /// <summary>
            /// Bool members answer false. Any other return type gets a new FeaturesOff proxy of
            /// that type, so a feature reached through a feature set property also answers false.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args)
                => targetMethod.ReturnType == typeof(bool) ? (object) false : Create(targetMethod.ReturnType, typeof(FeaturesOff));
        }

        /// <summary>Answers every call with nothing: null, zero, false, an empty sequence or a done task.</summary>
        public class Nothing : DispatchProxy
        {
            /// <summary>
            /// Builds an empty answer for a return type, and recurses for task results. For
            /// example, Task&lt;IEnumerable&lt;string&gt;&gt; first resolves
            /// IEnumerable&lt;string&gt;: string[] is assignable to it, so the inner value is an
            /// empty string[], which is then wrapped by Task.FromResult.
            /// </summary>
            internal static object Of(System.Type type)
            {
                if (type == typeof(void))
                    return null;
                if (type == typeof(Task))
                    return Task.CompletedTask;
                // Task.FromResult is bound through reflection with MakeGenericMethod because the
                // result type is only known at run time.
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
                    return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(type.GetGenericArguments()[0])
                        .Invoke(null, new[] { Of(type.GetGenericArguments()[0]) });
                if (type.IsArray)
                    return System.Array.CreateInstance(type.GetElementType(), 0);
                // Generic interfaces with one type argument that an array of that argument can be
                // assigned to, such as IEnumerable<T>, IReadOnlyList<T> or ICollection<T>, get an
                // empty T[]. Other generic interfaces fall through to null.
                if (type.IsGenericType && type.IsInterface && type.GetGenericArguments().Length == 1
                    && type.IsAssignableFrom(type.GetGenericArguments()[0].MakeArrayType()))
                    return System.Array.CreateInstance(type.GetGenericArguments()[0], 0);
                // Value types get their default through Activator (0, false or a zeroed struct).
                // Every other reference type, string included, gets null.
                return type.IsValueType ? System.Activator.CreateInstance(type) : null;
            }

            /// <summary>
            /// The arguments are ignored, and the answer depends only on the declared return type.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args) => Of(targetMethod.ReturnType);
        }

        // The factory with the services its data handlers use; those this save does not need answer nothing.
        private static ICoreDataObjectFactory CreateFactoryWithHandlerServices(ObjectTypeDefinitionRepository definitions, LorleRix.Backend.IBackend backend)
        {
            // Keys must equal the constructor's parameter types exactly. A parameter declared as a
            // base or derived type would not match and would get a Nothing proxy instead.
            var given = new Dictionary<System.Type, object>
            {
                { typeof(IVirtualFieldHandlerRepository), new NoVirtualFields() },
                { typeof(IObjectTypeDefinitionRepository), definitions },
                { typeof(ICoreDataObjectListenerCollectionFactory), new NoListeners() },
                { typeof(ISuggestionProviderRepository), new NoSuggestions() },
                { typeof(LorleRix.Backend.IBackend), backend },
                { typeof(LorleRix.Backend.Server.Feature.IServerFeatureSet), DispatchProxy.Create<LorleRix.Backend.Server.Feature.IServerFeatureSet, FeaturesOff>() },
            };
            // Single throws if CoreDataObjectFactory has more than one public constructor, so this
            // helper depends on there being exactly one.
            var constructor = typeof(CoreDataObjectFactory).GetConstructors().Single();
            // Walks the parameters in declaration order and takes the given service for each
            // matching type, or a Nothing proxy (or null) for any other type.
            var arguments = constructor.GetParameters()
                .Select(parameter => given.TryGetValue(parameter.ParameterType, out var service)
                    ? service
                    : NothingOrNull(parameter.ParameterType))
                .ToArray();
            return (ICoreDataObjectFactory) constructor.Invoke(arguments);
        }

        // Interfaces with internal members can't be answered by a proxy; those stay null.
        private static object NothingOrNull(System.Type type)
        {
            try
            {
                // DispatchProxy.Create throws TypeLoadException when it cannot implement the
                // interface from this assembly, and that case is turned into null here.
                return DispatchProxy.Create(type, typeof(Nothing));
            }
            catch (System.TypeLoadException)
            {
                return null;
            }
        }

        // What 017's DataObjectSavingProgressFactory gives for a save that is not interactive.
        private sealed class BackgroundProgress : DorvaLin.Core.Framework.Data.Saver.Progress.IDataObjectSavingProgressFactory
        {
            /// <summary>
            /// Ignores both the handler and the interactive flag, and returns a new background
            /// progress on each call.
            /// </summary>
            public DorvaLin.Core.Framework.Data.Saver.Progress.IDataObjectSavingProgress CreateProgress(IDataObjectSavingHandler savingHandler, bool interactive)
                => new BackgroundDataObjectSavingProgress();
        }

        /// <summary>
        /// Both lists are settable, so each test chooses which primary and secondary handlers the
        /// saver sees.
        /// </summary>
        private sealed class Handlers : IDataObjectSavingHandlerRepository
        {
            public IEnumerable<IDataObjectPrimarySavingHandler> PrimaryHandlers { get; set; }
            public IEnumerable<IDataObjectSecondarySavingHandler> SecondaryHandlers { get; set; }
        }

        // Records the GUID and ETag a secondary handler is given after the primary save.
        private sealed class RecordingSecondaryHandler : IDataObjectSecondarySavingHandler
        {
            /// <summary>
            /// Set by SaveAsync, so they stay null if the saver never calls this handler.
            /// </summary>
            public string SeenGuid;
            public string SeenETag;
            public bool VisualizeSavingProgress => false;
            public string ProgressCaption => string.Empty;
            public bool Cancelable => false;
            public bool RequiresUpToDateEtag => true;
            public bool EtagChangesAfterSaving => true;
            /// <summary>
            /// CanHandleAsync and IsDirty are always true, and ClearDirty does nothing, so nothing
            /// in this handler holds it back from saving.
            /// </summary>
            public Task<bool> CanHandleAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject) => Task.FromResult(true);
            public bool IsDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject) => true;
            public void ClearDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject) { }
            public Task SaveAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject, CancellationToken? cancellationToken)
            {
                // Reads the GUID and ETag at the moment of the call, after the primary save has
                // already run.
                SeenGuid = savingDataObject.GGUID;
                SeenETag = savingDataObject.ETag;
                return Task.CompletedTask;
            }
        }

        [Fact]
        public async Task ChangedRecordSavedThroughTheRepositoryReachesTheBackendThroughItsSavingHandler()
        {
            var definitions = new ObjectTypeDefinitionRepository();
            definitions.ConfigureStubObjectTypeDefinitions(new ObjectTypeName[] { "ADDRESS" });
            definitions.TryGetObjectType("ADDRESS", out ObjectType address);
            // The proxy that DispatchProxy.Create returns is itself a SavingBackend instance. The
            // cast through object is how the test later reaches its recorded fields.
            var backend = DispatchProxy.Create<LorleRix.Backend.IBackend, SavingBackend>();
            var factory = CreateFactoryWithHandlerServices(definitions, backend);
            var server = (SavingBackend) (object) backend;
            var secondary = new RecordingSecondaryHandler();
            // There is one primary handler, an update handler whose feature set answers false, and
            // one secondary handler that records what it is given.
            var handlers = new Handlers
            {
                PrimaryHandlers = new IDataObjectPrimarySavingHandler[] { new UpdateDataObjectHandler(backend, DispatchProxy.Create<IFeatureSet, FeaturesOff>()) },
                SecondaryHandlers = new IDataObjectSecondarySavingHandler[] { secondary },
            };
            // The token is taken before the save, so HasChanges at the end reports the ADDRESS
            // change that the repository made.
            var tracker = new ObjectTypeTracker();
            // The repository and the saver each get their own loader over the same backend. Both
            // read through GetDataObject, which returns the record that SavingBackend stored.
            IDataObjectRepository repository = new DataObjectRepository(new CoreDataObjectLoader(backend, null, null, null, null, null, null), factory,
                new CoreDataObjectSaver(handlers, new BackgroundProgress(), new CoreDataObjectLoader(backend, null, null, null, null, null, null)),
                backend, tracker);
            var addressesChanged = tracker.GetUpdateTrackerToken("ADDRESS");

            // The record starts with ETag etag-1 and carries its GGUID as a field. That GGUID
            // should come back to the secondary handler.
            var stored = new DataObject((ObjectTypeName) "ADDRESS") { ETag = "etag-1" };
            stored.SetField("GGUID", "44444444444444444444444444444444");
            stored.SetField("NAME", "Old Name");
            var record = factory.CloneForEditing(factory.Create(stored, address));
            record["NAME"].SetValue("New Name");

            // The background progress is used for this save. UpdateAsync returns the record as it
            // was read back after saving.
            var saved = await repository.UpdateAsync(record, interactive: false);

            // The update was sent with the old ETag etag-1 and a dirty NAME, and the server copy
            // holds the new name.
            Assert.True(server.Sent.IsFieldDirty("NAME"));
            Assert.Equal("New Name", server.Stored.GetField<string>("NAME"));
            Assert.Equal("etag-1", server.SentETag);
            // The primary handler's result gives the secondary handlers the record's GUID and new ETag.
            Assert.Equal("44444444444444444444444444444444", secondary.SeenGuid);
            Assert.Equal("etag-2", secondary.SeenETag);
            // The returned record has the new value, and it is a plain record again, not an
            // editing clone.
            Assert.Equal("New Name", saved["NAME"].GetValue<string>());
            Assert.False(saved.IsEditingObject);
            Assert.True(addressesChanged.HasChanges());
        }

        // A custom navigation target (e.g. a map or a scanner) for one intent only.
        private sealed class MapNavigationFactory : DorvaLin.Core.Framework.Navigation.ICustomNavigationRequestFactory
        {
            /// <summary>
            /// Matches only the intent id map.show. Every other intent is left to the transition
            /// resolver.
            /// </summary>
            public bool CanCreate(DorvaLin.Core.Framework.Form.IFormViewModel sourceForm, DorvaLin.Core.DSL.Model.Widget.Property.IntentProperty intentProperty) => intentProperty.Id == "map.show";

            public bool TryCreate(DorvaLin.Core.Framework.Form.IFormViewModel sourceForm, DorvaLin.Core.DSL.Model.Widget.Property.IntentProperty intentProperty,
                DorvaLin.Core.Framework.Navigation.NavigationFlags navigationFlags, out DorvaLin.Core.Framework.Navigation.NavigationRequest navigationRequest)
            {
                // Always succeeds, with nulls for everything except the source form and the flags.
                // The flags are passed through, which lets the test check them on the request.
                navigationRequest = new DorvaLin.Core.Framework.Navigation.NavigationRequest(null, sourceForm, null, navigationFlags);
                return true;
            }
        }

        // No in-app defines a transition for any intent.
        private sealed class NoTransitions : DorvaLin.Core.Framework.Navigation.ITransitionResolverService
        {
            /// <summary>
            /// Both lookups are empty, whatever the source in-app is and whether only its own
            /// transitions are considered.
            /// </summary>
            public IEnumerable<DorvaLin.Core.Framework.Navigation.Transition> GetPossibleTransitionsForIntent(string sourceInAppId,
                DorvaLin.Core.DSL.Model.Widget.Property.IntentProperty intentProperty, bool considerTransitionsFromSourceInAppOnly = false)
                => Enumerable.Empty<DorvaLin.Core.Framework.Navigation.Transition>();

            public IEnumerable<DorvaLin.Core.Framework.Navigation.Transition> GetAllTransitionsForIntent(DorvaLin.Core.DSL.Model.Widget.Property.IntentProperty intentProperty)
                => Enumerable.Empty<DorvaLin.Core.Framework.Navigation.Transition>();
        }

        [Fact]
        public void IntentLeadsToTheCustomNavigationTargetFirstAndToAnInvalidNavigationWhenNothingMatches()
        {
            // With no transitions, the registered map factory is the only way an intent can get a
            // target.
            var decisions = new DorvaLin.Core.Framework.Navigation.NavigationDecisionService(null, new NoTransitions(), null, null);
            decisions.RegisterFactory(new MapNavigationFactory());
            var options = new DorvaLin.Core.Framework.Navigation.NavigationOptions(DorvaLin.Core.Framework.Navigation.NavigationFlags.AppNavigation);

            // The source form is null, and this is passed through unchanged to the factory's
            // request.
            var request = decisions.CreateNavigationRequest(null, new DorvaLin.Core.DSL.Model.Widget.Property.IntentProperty("map.show"), options);

            Assert.Equal(DorvaLin.Core.Framework.Navigation.NavigationFlags.AppNavigation, request.Flags);
            // map.show has a target through the factory. address.open matches neither the factory
            // nor any transition.
            Assert.True(decisions.HasNavigationTarget(null, new DorvaLin.Core.DSL.Model.Widget.Property.IntentProperty("map.show"), null));
            Assert.False(decisions.HasNavigationTarget(null, new DorvaLin.Core.DSL.Model.Widget.Property.IntentProperty("address.open"), null));
            // An intent without a target throws InvalidNavigationException instead of returning a
            // request, and the message names the intent id.
            var error = Assert.Throws<DorvaLin.Core.Framework.Navigation.InvalidNavigationException>(
                () => decisions.CreateNavigationRequest(null, new DorvaLin.Core.DSL.Model.Widget.Property.IntentProperty("address.open"), options));
            Assert.Contains("address.open", error.Message);
        }

        [Fact]
        public async Task EditingRecordValidatesItsMandatoryFieldUntilTheFieldHasAValue()
        {
            var definitions = new ObjectTypeDefinitionRepository();
            definitions.ConfigureStubObjectTypeDefinitions(new ObjectTypeName[] { "ADDRESS" });
            definitions.TryGetObjectType("ADDRESS", out ObjectType address);
            // The definition is cast to the concrete type to add a mandatory text database field
            // NAME. This is done before the factory and the record are created.
            definitions.TryGetObjectTypeDefinition("ADDRESS", out IObjectTypeDefinition addressDefinition);
            ((ObjectTypeDefinition) addressDefinition).AddField(new FieldDefinition("NAME", FieldType.Text) { IsDatabaseField = true, Mandatory = true });
            var factory = CreateFactory(definitions);

            // The record is built from an empty DataObject, so NAME starts without a value.
            var record = factory.CloneForEditing(factory.Create(new DataObject((ObjectTypeName) "ADDRESS"), address));

            // Metadata validation gives exactly one issue, at Error level. Once NAME is set, the
            // same validation gives none.
            var issue = Assert.Single(await record.ValidateAsync(DorvaLin.Core.Framework.Data.Validation.CoreDataValidationType.Metadata));
            Assert.Equal(DorvaLin.Core.Framework.Common.Validation.Data.ValidationIssueLevel.Error, issue.Level);
            record["NAME"].SetValue("Ada");
            Assert.Empty(await record.ValidateAsync(DorvaLin.Core.Framework.Data.Validation.CoreDataValidationType.Metadata));
        }

        // A virtual field that has no definition of its own, readable and writable.
        private sealed class UndefinedVirtualField : IVirtualFieldHandlerRepository
        {
            public void ExtendObjectTypeDefinitions(IReadOnlyDictionary<ObjectTypeName, ObjectTypeDefinition> objectTypeDefinitions) { }
            /// <summary>
            /// A new fake is built on each call, but it is returned only for SCORE. Every other
            /// field gets null.
            /// </summary>
            public IVirtualFieldHandler GetFieldHandler(ObjectTypeName objectTypeName, FieldName fieldName)
            {
                var (handler, handlerFake) = DslViewModelAddressDuplicateCheckTests.Fake<IVirtualFieldHandler>.Create();
                // The handler answers no input state override, no dependent fields, full rights,
                // not locked and a null value.
                handlerFake.Answers["get_InputStateOverride"] = _ => null;
                handlerFake.Answers["get_Dependencies"] = _ => DependentDataReferences.WithFields();
                handlerFake.Answers["GetRight"] = _ => FieldRight.Full;
                handlerFake.Answers["IsLocked"] = _ => false;
                handlerFake.Answers["GetValue"] = _ => null;
                return fieldName == "SCORE" ? handler : null;
            }
            public IEnumerable<FieldName> ResolveDependentFields(ObjectTypeName objectTypeName, FieldName fieldName) => Enumerable.Empty<FieldName>();
            public IEnumerable<FieldName> ResolveDependentFields(ObjectTypeName objectTypeName, IEnumerable<FieldName> fields) => Enumerable.Empty<FieldName>();
        }

        [Fact]
        public async Task FieldWithoutADefinitionGivesNoMetadataIssue()
        {
            var definitions = new ObjectTypeDefinitionRepository();
            definitions.ConfigureStubObjectTypeDefinitions(new ObjectTypeName[] { "ADDRESS" });
            definitions.TryGetObjectType("ADDRESS", out ObjectType address);
            // Built with the same positional arguments as CreateFactory, but with this virtual
            // field repository.
            var factory = new CoreDataObjectFactory(null, new UndefinedVirtualField(), definitions, null, new NoListeners(), null, null, new NoSuggestions(),
                null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
            var record = factory.CloneForEditing(factory.Create(new DataObject((ObjectTypeName) "ADDRESS"), address));
            // The assertion confirms that SCORE has no definition before it is validated.
            Assert.Null(record["SCORE"].Definition);

            // The validator is built directly on the record, and its other arguments are null.
            var validator = new DorvaLin.Core.Framework.Data.Validation.CoreDataValidator(null, record, null);

            // A field without a definition gives no metadata issue rather than failing.
            Assert.Empty(await validator.ValidateFieldAsync("SCORE", DorvaLin.Core.Framework.Data.Validation.CoreDataValidationType.Metadata));
        }

        [Fact]
        public void EditedPlainTextDropsOnlyItsOwnPendingFormattedText()
        {
            var definitions = new ObjectTypeDefinitionRepository();
            definitions.ConfigureStubObjectTypeDefinitions(new ObjectTypeName[] { "ADDRESS" });
            definitions.TryGetObjectType("ADDRESS", out ObjectType address);
            var factory = CreateFactory(definitions);
            var record = factory.CloneForEditing(factory.Create(new DataObject((ObjectTypeName) "ADDRESS"), address));
            Assert.True(record.TryGetWrappedSavingDataObject(out var saving));
            // Two formatted text fields are marked as pending with null content, so that the test
            // can see which one the writer clears.
            saving.SetFormattedTextFieldContent("NOTES", null);
            saving.SetFormattedTextFieldContent("REMARKS", null);
            // ClearFormatting answers null on the fake backend text handler.
            var (backendTexts, backendTextsFake) = DslViewModelAddressDuplicateCheckTests.Fake<LorleRix.Backend.Services.Text.IBackendTextFieldHandler>.Create();
            backendTextsFake.Answers["ClearFormatting"] = _ => null;
            // The description is created through a non-public static factory method found by
            // reflection, with NOTES as both field names and null content.
            var notes = (LorleRix.Backend.Services.Text.TextFieldDescription) typeof(LorleRix.Backend.Services.Text.TextFieldDescription)
                .GetMethod("CreateFormattedFromBackendFieldContent", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { (FieldName) "NOTES", (FieldName) "NOTES", null });
            var writer = new DorvaLin.Core.Framework.Data.Text.Content.TextFieldContentWriter(null, null, backendTexts);

            // A change to the plain value of NOTES drops the pending formatted text of NOTES only,
            // and REMARKS stays dirty.
            writer.UpdateContentOnUnformattedValueChange(record["NOTES"], notes);

            Assert.False(saving.IsFormattedTextFieldDirty("NOTES"));
            Assert.True(saving.IsFormattedTextFieldDirty("REMARKS"));
        }

        [Fact]
        public void OpenFilterOnAnEmptyOrNumericSelectionValueChecksTheField()
        {
            var count = new FieldDefinition("COUNT", FieldType.Int);
            var (three, threeFake) = DslViewModelAddressDuplicateCheckTests.Fake<IPossibleValue>.Create();
            // A possible value whose database value is the int 3.
            threeFake.Answers["GetDatabaseValue"] = _ => 3;
            var filters = new DorvaLin.Core.Framework.Data.QueryFilter.OpenQueryFilterFactory();

            // Equal with a null possible value becomes a NullComparisonFilter with the IsNull
            // operator, not a comparison with a value.
            var isNull = Assert.IsType<NullComparisonFilter>(filters.CreateComparisonFilter("ADDRESS", "COUNT", count, ComparisonOperator.Equal, (IPossibleValue) null));
            Assert.Equal(ComparisonOperator.IsNull, isNull.Operator);
            // NotEqual with the value 3 becomes a LongComparisonFilter that keeps the operator.
            // The int 3 is stored as the long 3L.
            var isThree = Assert.IsType<LongComparisonFilter>(filters.CreateComparisonFilter("ADDRESS", "COUNT", count, ComparisonOperator.NotEqual, three));
            Assert.Equal(ComparisonOperator.NotEqual, isThree.Operator);
            Assert.Equal(3L, isThree.Value);
        }

        // A record's array field (such as the tags) as its handlers see it.
        private sealed class ArrayField : IFieldHandlerField
        {
            /// <summary>
            /// The field name is fixed to TAGS, and Definition and Handler are set by each test.
            /// </summary>
            public FieldName Name => "TAGS";
            public IFieldDefinition Definition { get; set; }
            public IFieldHandler Handler { get; set; }
            public IDependentFields DependentFields => null;
            public bool Editing => true;
            /// <summary>
            /// The explicit interface members return null or do nothing, so value-change events are
            /// not observed. WithNoValueChange returns null, which a using statement accepts and
            /// then disposes nothing.
            /// </summary>
            IDataObject IFieldHandlerField.DataObject => null;
            IObjectTypeDefinition IFieldHandlerField.ObjectTypeDefinition => null;
            IFieldHandler IFieldHandlerField.Handler => Handler;
            void IFieldHandlerField.TriggerValueChangedWithoutOldValue() { }
            void IFieldHandlerField.TriggerValueChangedWithOldValue(object oldObjectValue) { }
            System.IDisposable IFieldHandlerField.WithNoValueChange() => null;
        }

        [Fact]
        public void ArrayFieldSuchAsTagsIsReadThroughAnArrayView()
        {
            // The only answer the definition gives is IsArray as true.
            var (definition, definitionFake) = DslViewModelAddressDuplicateCheckTests.Fake<IFieldDefinition>.Create();
            definitionFake.Answers["get_IsArray"] = _ => true;
            var field = new ArrayField { Definition = definition };
            // The complex value handler is built with null services.
            var complexValues = new DorvaLin.Core.Framework.Data.Handler.ComplexValue.CoreComplexValueHandler(null, null, null, null, null);

            // The array view is created from the definition's IsArray alone.
            Assert.True(complexValues.TryCreateComplexValue<DorvaLin.Core.Framework.Data.ValueType.IArrayValue<string>>(field, out var tags));
            Assert.IsAssignableFrom<DorvaLin.Core.Framework.Data.ValueType.IArrayValue<string>>(tags);
        }

        [Fact]
        public void ArrayValuesAddedAsARangeAreStoredLikeValuesAddedOneByOne()
        {
            var (definition, definitionFake) = DslViewModelAddressDuplicateCheckTests.Fake<IFieldDefinition>.Create();
            // The field type is Text. The handler reads the current list and replaces it with the
            // list passed as the second SetValue argument.
            definitionFake.Answers["get_FieldType"] = _ => FieldType.Text;
            var stored = new ArrayFieldValueList();
            var (handler, handlerFake) = DslViewModelAddressDuplicateCheckTests.Fake<IFieldHandler>.Create();
            handlerFake.Answers["GetValue"] = _ => stored;
            // The lambda reassigns the captured variable, so a later GetValue returns the list
            // that was written last.
            handlerFake.Answers["SetValue"] = args => stored = (ArrayFieldValueList) args[1];
            var field = new ArrayField { Definition = definition, Handler = handler };
            // The bools that TryParse returns are ignored.
            GUID.TryParse("11111111111111111111111111111111", out var first);
            GUID.TryParse("22222222222222222222222222222222", out var second);
            var values = DorvaLin.Core.Framework.Data.ValueType.ArrayValue.Create<DorvaLin.Core.Framework.Data.ValueType.IArrayValue<GUID>>(field);

            // One value is added on its own and one through AddRange.
            values.Add(first);
            values.AddRange(new[] { second });

            // Both values end up in order, in their string form, which shows that both ways of
            // adding store the same representation.
            Assert.Equal(new object[] { first.ToString(), second.ToString() }, stored);
        }
    }
}
