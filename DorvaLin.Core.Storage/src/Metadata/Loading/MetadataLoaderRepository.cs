/*
 * Builds one metadata loader per kind of metadata. All loaders share the session, network state,
 * online backend and storage repository, and each gets this instance as its controller. Loaders
 * without parameters are created once in the constructor; parameterized ones are built anew on
 * every call. Loaders hand background work to two lazily created queues, one for updates and one
 * for stores, each running its operations in order under its own cancellation token. When the
 * session finishes, both queues are aborted and dropped, and while the session token reports
 * finished the queue getters return null, so new work is discarded.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Util;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Backend;
using DorvaLin.Core.Base.Configuration;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Definition;
using DorvaLin.Core.Storage.Metadata.Loading.Loaders;
using DorvaLin.Core.Storage.Metadata.Storage;

namespace DorvaLin.Core.Storage.Metadata.Loading
{
    /// <summary>
    /// The volatile metadata store is responsible for loading and keeping metadata entities based on backend-requests during
    /// the current session.
    /// </summary>
    internal class MetadataLoaderRepository : IMetadataLoaderRepository, IMetadataLoaderController, IMetadataUpdateController
    {
        #region Initialization

        private readonly ISession _session;
        private readonly INetworkStateProvider _networkStateProvider;
        private readonly IOnlineBackend _onlineBackend;
        private readonly IMetadataStorageRepository _metadataStorageRepository;

        /// <summary>
        /// Created on first access through BackgroundUpdateQueue and reset to null by
        /// OnSessionFinished; both happen under _backgroundUpdateLock.
        /// </summary>
        private MetadataLoaderBackgroundQueue _backgroundUpdateQueue;
        private readonly object _backgroundUpdateLock = new object();

        /// <summary>
        /// Same lifecycle as _backgroundUpdateQueue, but guarded by _backgroundStoreLock, so store
        /// work and update work never share a queue or a cancellation token.
        /// </summary>
        private MetadataLoaderBackgroundQueue _backgroundStoreQueue;
        private readonly object _backgroundStoreLock = new object();

        public MetadataLoaderRepository(ISession session, INetworkStateProvider networkStateProvider, IOnlineBackend onlineBackend, IMetadataStorageRepository metadataStorageRepository, IServerFeatureSet serverFeatureSet, ICraftyDefinitionsParser craftyDefinitionsParser, IDefinitionJsonSerializer definitionJsonSerializer, IAppConfiguration appConfiguration)
        {
            _session = session;
            _networkStateProvider = networkStateProvider;
            _onlineBackend = onlineBackend;
            _metadataStorageRepository = metadataStorageRepository;
            
            // Lets OnSessionFinished cancel and discard pending background work when the session
            // ends.
            _session.Finished += OnSessionFinished;

            // These loaders are built once and reused for the repository's lifetime. Passing this
            // gives them network state and the two background queues through
            // IMetadataLoaderController.
            UserSelf = new UserSelfMetadataLoader(this, metadataStorageRepository, onlineBackend);
            Users = new UsersMetadataLoader(this, metadataStorageRepository, onlineBackend);
            Groups = new GroupsMetadataLoader(this, metadataStorageRepository, onlineBackend);
            Resources = new ResourcesMetadataLoader(this, metadataStorageRepository, onlineBackend);
            AddressFieldRelations = new AddressFieldRelationsMetadataLoader(this, metadataStorageRepository, onlineBackend);
            UserTags = new UserTagsMetadataLoader(this, metadataStorageRepository, onlineBackend);
            ServerVersion = new ServerVersionMetadataLoader(this, metadataStorageRepository, onlineBackend);
            ServerLanguages = new ServerLanguagesMetadataLoader(this, metadataStorageRepository, onlineBackend);
            GeneralSettings = new GeneralSettingsMetadataLoader(this, metadataStorageRepository, onlineBackend);
            DossierSettings = new DossierSettingsMetadataLoader(this, metadataStorageRepository, onlineBackend, serverFeatureSet);
            SmartSearchSettings = new SmartSearchSettingsMetadataLoader(this, metadataStorageRepository, onlineBackend);
            CurrencySettings = new CurrencySettingsMetadataLoader(this, metadataStorageRepository, onlineBackend);
            CountrySettings = new CountrySettingsMetadataLoader(this, metadataStorageRepository, onlineBackend);
            CraftyDefinitions = new CraftyDefinitionsMetadataLoader(this, _metadataStorageRepository, _onlineBackend, craftyDefinitionsParser, definitionJsonSerializer, serverFeatureSet, appConfiguration);
            CraftyAppSettingSchemas = new CraftyAppSettingSchemasMetadataLoader(this, metadataStorageRepository, onlineBackend);
        }

        #endregion

        #region Implementation of IMetadataLoaderRepository

        public IMetadataLoader<CurrentUserObject> UserSelf { get; }

        public IMetadataLoader<PermissionOwnerList<UserObject>> Users { get; }

        public IMetadataLoader<PermissionOwnerList<GroupObject>> Groups { get; }

        public IMetadataLoader<PermissionOwnerList<ResourceObject>> Resources { get; }

        /// <summary>
        /// Unlike the properties, this and the other parameterized members construct a new loader
        /// on each call from their arguments, so two calls never share a loader instance.
        /// </summary>
        public IMetadataLoader<PermissionOwnerList<UserObject>> UsersWithForeignAccess(IEnumerable<ObjectTypeName> foreignAccessObjectTypeNames) => new UsersWithForeignAccessMetadataLoader(this, _metadataStorageRepository, _onlineBackend, foreignAccessObjectTypeNames);

        public IMetadataLoader<PermissionOwnerList<GroupObject>> GroupsWithForeignAccess(IEnumerable<ObjectTypeName> foreignAccessObjectTypeNames) => new GroupsWithForeignAccessMetadataLoader(this, _metadataStorageRepository, _onlineBackend, foreignAccessObjectTypeNames);

        public IMetadataLoader<PermissionOwnerList<ResourceObject>> ResourcesWithForeignAccess(IEnumerable<ObjectTypeName> foreignAccessObjectTypeNames) => new ResourcesWithForeignAccessMetadataLoader(this, _metadataStorageRepository, _onlineBackend, foreignAccessObjectTypeNames);

        public IMetadataLoader<ObjectTypeMetadataCollection> ObjectTypeMetadata(IEnumerable<ObjectTypeName> objectTypeNames) => new ObjectTypesMetadataLoader(this, _metadataStorageRepository, _onlineBackend, objectTypeNames);

        public IMetadataLoader<AddressFieldRelationList> AddressFieldRelations { get; }

        public IMetadataLoader<SyncInfo> SyncInfo(ObjectTypeName objectTypeName) => new SyncInfoMetadataLoader(this, _metadataStorageRepository, _onlineBackend, objectTypeName);

        public IMetadataLoader<LorleRix.DomainEntity.Tagging.UserTagList> UserTags { get; }

        public IMetadataLoader<ServerVersionInformation> ServerVersion { get; }

        public IMetadataLoader<ServerSupportedLanguageList> ServerLanguages { get; }

        public IMetadataLoader<LorleRix.DomainEntity.Settings.GeneralSettingsObject> GeneralSettings { get; }

        public IMetadataLoader<LorleRix.DomainEntity.Settings.DossierSettingsObject> DossierSettings { get; }

        public IMetadataLoader<LorleRix.DomainEntity.Settings.SmartSearchSettingsObject> SmartSearchSettings { get; }

        public IMetadataLoader<LorleRix.DomainEntity.Settings.CurrencySettingsObject> CurrencySettings { get; }

        public IMetadataLoader<LorleRix.DomainEntity.Settings.CountrySettingsObject> CountrySettings { get; }

        public IMetadataLoader<LorleRix.DomainEntity.Property.ServerProperties> ServerProperties(IEnumerable<string> propertyGroups) => new ServerPropertiesMetadataLoader(this, _metadataStorageRepository, _onlineBackend, propertyGroups);

        public IMetadataLoader<PublicHolidayCollection> PublicHolidays(DateTime intervalStart, DateTime intervalEnd) => new PublicHolidaysMetadataLoader(this, _metadataStorageRepository, _onlineBackend, intervalStart, intervalEnd);

        public IMetadataLoader<Entities.ParsedCraftyDefinitions> CraftyDefinitions { get; }

        public IMetadataLoader<LorleRix.DomainEntity.Crafty.Scripting.CraftyScriptBundle> CraftyScriptBundle(string scriptBundleRef, string scriptBundleHash) => new CraftyScriptBundleMetadataLoader(this, _metadataStorageRepository, _onlineBackend, scriptBundleRef, scriptBundleHash);

        public IMetadataLoader<LorleRix.DomainEntity.Crafty.Settings.CraftyAppSettingSchemas> CraftyAppSettingSchemas { get; }

        public IMetadataLoader<LorleRix.DomainEntity.Crafty.Settings.CraftyAppSettingValues> EffectiveCraftyAppSettings(string appId) => new EffectiveCraftyAppSettingsMetadataLoader(this, _metadataStorageRepository, _onlineBackend, appId);

        #endregion

        #region Implementation of IMetadataLoaderController

        /// <summary>
        /// Explicit implementation, reachable only through the controller interface; it reads the
        /// provider on every access instead of caching the value.
        /// </summary>
        bool IMetadataLoaderController.NetworkConnectionAvailable => _networkStateProvider.NetworkConnectionAvailable;

        /// <summary>
        /// Returns null once the session token is finished, without creating a queue. Otherwise it
        /// creates the queue under the lock on first use, so concurrent callers get the same
        /// instance.
        /// </summary>
        private MetadataLoaderBackgroundQueue BackgroundUpdateQueue
        {
            get
            {
                if (_session.Token.Finished)
                    return null;

                lock (_backgroundUpdateLock)
                    return _backgroundUpdateQueue ?? (_backgroundUpdateQueue = new MetadataLoaderBackgroundQueue());
            }
        }

        private MetadataLoaderBackgroundQueue BackgroundStoreQueue
        {
            get
            {
                if (_session.Token.Finished)
                    return null;

                lock (_backgroundStoreLock)
                    return _backgroundStoreQueue ?? (_backgroundStoreQueue = new MetadataLoaderBackgroundQueue());
            }
        }

        /// <summary>
        /// When the getter yields null because the session has finished, the operation is dropped
        /// without error.
        /// </summary>
        void IMetadataLoaderController.EnqueueBackgroundUpdate(Func<CancellationToken, Task> operation)
        {
            BackgroundUpdateQueue?.Enqueue(operation);
        }

        void IMetadataLoaderController.EnqueueBackgroundStore(Func<CancellationToken, Task> operation)
        {
            BackgroundStoreQueue?.Enqueue(operation);
        }

        #endregion

        #region Implementation of IMetadataUpdateController

        /// <summary>
        /// Only the update queue can be disabled; store operations keep being queued. Without a
        /// queue, the shared None disabler is returned, and disposing it does nothing.
        /// </summary>
        IDisposable IMetadataUpdateController.DisableBackgroundUpdates() => BackgroundUpdateQueue?.Disable() ?? MetadataLoaderBackgroundUpdateDisabler.None;

        /// <summary>
        /// Both queues drain concurrently and the returned task ends when both are done. If the
        /// session is finished, the list stays empty and Task.WhenAll completes at once. Calling
        /// the getters here may create a queue that did not exist yet.
        /// </summary>
        async Task IMetadataUpdateController.FinishAllBackgroundOperationsAsync()
        {
            var backgroundTasks = new List<Task>();

            var backgroundUpdateQueue = BackgroundUpdateQueue;
            if (backgroundUpdateQueue != null)
                backgroundTasks.Add(backgroundUpdateQueue.ProcessAllAsync());

            var backgroundStoreQueue = BackgroundStoreQueue;
            if (backgroundStoreQueue != null)
                backgroundTasks.Add(backgroundStoreQueue.ProcessAllAsync());

            await Task.WhenAll(backgroundTasks);
        }

        #endregion

        #region Background operations

        /// <summary>
        /// Wraps an AsyncQueue with one CancellationTokenSource. After Abort the token stays
        /// cancelled, so the repository replaces a whole aborted queue rather than reusing it.
        /// </summary>
        private class MetadataLoaderBackgroundQueue
        {
            private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
            private readonly AsyncQueue _backgroundOperationQueue = new AsyncQueue();
            
            public void Abort()
            {
                _cancellationTokenSource.Cancel();
            }

            public void Enqueue(Func<CancellationToken, Task> operation)
            {
                // Checking the token before starting makes operations queued before Abort exit
                // without running. Cancellation, whether from this check or from inside the
                // operation, is swallowed; any other exception leaves the wrapper.
                async Task WrapOperationAsync()
                {
                    try

                    {
                        _cancellationTokenSource.Token.ThrowIfCancellationRequested();
                        await operation(_cancellationTokenSource.Token);
                    }
                    catch (OperationCanceledException)
                    {
                        /* ignore */
                    }
                }

                // While at least one disabler is alive, new operations are dropped, not deferred.
                // Operations queued before Disable are still processed.
                if (_disableOperationsLockerCount > 0)
                    return;

                _backgroundOperationQueue.Enqueue(WrapOperationAsync);
            }

            public async Task ProcessAllAsync() => await _backgroundOperationQueue.ProcessAllAsync();

            #region Lock / unlock update processing

            /// <summary>
            /// Counts live disablers: each Disable adds one and each matching Dispose subtracts
            /// one. For example, two overlapping disablers keep enqueueing blocked until both are
            /// disposed.
            /// </summary>
            private int _disableOperationsLockerCount;

            public IDisposable Disable() => new MetadataLoaderBackgroundUpdateDisabler(LockBackgroundUpdates, UnlockBackgroundUpdates);

            private void LockBackgroundUpdates() => Interlocked.Increment(ref _disableOperationsLockerCount);

            private void UnlockBackgroundUpdates() => Interlocked.Decrement(ref _disableOperationsLockerCount);

            #endregion
        }

        #endregion

        #region Session handling

        /// <summary>
        /// Each queue is aborted and cleared under its own lock, so this cannot interleave with
        /// lazy creation in the getters. Aborting cancels the token seen by queued operations and
        /// by operations that honour it while running.
        /// </summary>
        private void OnSessionFinished(object sender, EventArgs e)
        {
            lock(_backgroundUpdateLock)
            {
                _backgroundUpdateQueue?.Abort();
                _backgroundUpdateQueue = null;
            }

            lock (_backgroundStoreLock)
            {
                _backgroundStoreQueue?.Abort();
                _backgroundStoreQueue = null;
            }
        }

        #endregion

        /// <summary>
        /// Runs the acquire action immediately in the constructor. Dispose runs the release action
        /// at most once, because the action is cleared afterwards, so disposing twice decrements
        /// the counter only once.
        /// </summary>
        private class MetadataLoaderBackgroundUpdateDisabler : IDisposable
        {
            /// <summary>
            /// Built with null actions, so creating it changes no counter and disposing it has no
            /// effect.
            /// </summary>
            public static MetadataLoaderBackgroundUpdateDisabler None { get; } = new MetadataLoaderBackgroundUpdateDisabler(null, null);

            private Action _releaseLockAction;

            public MetadataLoaderBackgroundUpdateDisabler(Action acquireLockAction, Action releaseLockAction)
            {
                _releaseLockAction = releaseLockAction;
                acquireLockAction?.Invoke();
            }

            public void Dispose()
            {
                _releaseLockAction?.Invoke();
                _releaseLockAction = null;
            }
        }
    }
}
