/*
 * Runs the shared etag-based pull of one metadata entity from the online backend into local
 * storage; subclasses supply the fetch and the storage. Run stops early when IsActive is false.
 * Otherwise it reads the cached etag, passes it to LoadOnlineAsync, keeps the result in memory and
 * stores it when non-null. Not-modified and no-connection leave local data untouched, access-right
 * errors log and delete the stored copy, and other backend errors are only logged. GetEntityAsync
 * returns the last fetched entity, or else the stored one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using DorvaLin.Core.Storage.Common.Backend;
using DorvaLin.Core.Storage.Common.Sync;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
    public abstract class MetadataSynchronizerBase<T> : ISynchronizer where T : class, IETagObject
    {
        protected static readonly ILogger Logger = LogManager.Get<MetadataSynchronizerBase<T>>(); 

        protected readonly IOnlineBackend OnlineBackend;
        private readonly ILocalBackend _localBackend;
        /// <summary>
        /// Matching uses the exact runtime type. A subclass of a listed exception therefore falls
        /// through to the general BackendException handler and is only logged.
        /// </summary>
        private readonly IList<System.Type> _accessRightExceptions = new List<System.Type>
        {
            typeof(UnauthenticatedException),
            typeof(BadRequestException),
            typeof(NotFoundException),
            typeof(ForbiddenException),
            typeof(InternalServerErrorException)
        };

        private T _entity;

        protected abstract Task<T> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken);
        protected abstract IMetadataStorage<T> GetMetadataStorage();

        protected virtual bool IsActive { get; } = true;

        protected IMetadataStorageRepository MetadataStorages
        {
            get { return _localBackend.MetadataStorages; }
        }

        protected MetadataSynchronizerBase(IOnlineBackend onlineBackend, ILocalBackend localBackend)
        {
            OnlineBackend = onlineBackend;
            _localBackend = localBackend;
        }

        public async Task Run(CancellationToken? cancellationToken)
        {
            cancellationToken?.ThrowIfCancellationRequested();

            if (!IsActive)
                return;

            var metadataStorage = GetMetadataStorage();

            try
            {
                var cachedEtag = await LoadCachedEtag(metadataStorage);
                var onlineObject = await LoadOnlineAsync(cachedEtag, cancellationToken);

                // This is assigned before storing, so a null result clears the in-memory copy and
                // later GetEntityAsync calls read from storage instead.
                _entity = onlineObject;

                if (onlineObject != null)
                    await metadataStorage.StoreAsync(onlineObject);
            }
            catch (NotModifiedException)
            { }
            catch (BackendException exception) when (IsAccessRightException(exception))
            {
                // Catch clauses are tried in order, so this filtered clause must stay ahead of the
                // general BackendException clause below or it would never run.
                Logger.Error("error syncing: access right error", exception);

                await metadataStorage.RemoveAsync();
            }
            catch (NoConnectionException)
            { }
            catch (BackendException exception)
            {
                Logger.Error("error syncing: backend error", exception);
            }
        }

        private async Task<string> LoadCachedEtag(IMetadataStorage<T> metadataStorage)
        {
            try
            {
                var cachedEntityEtag = await metadataStorage.LoadEtagAsync();
                // The refresh marker yields null, while a never-stored entity yields an empty
                // string. In both cases LoadOnlineAsync is given no stored etag.
                return cachedEntityEtag == "to_be_refreshed" ? null : cachedEntityEtag;
            }
            catch (MetadataNotStoredException)
            {
                return string.Empty;
            }
        }

        private bool IsAccessRightException(BackendException exception)
        {
            return _accessRightExceptions.Contains(exception.GetType());
        }

        public async Task<T> GetEntityAsync()
        {
            // Only a non-null in-memory entity short-circuits. Otherwise storage is read on every
            // call.
            if (_entity != null)
                return _entity;

            try
            {
                return await GetMetadataStorage().LoadAsync();
            }
            catch
            {
                // Any failure, including an entity that was never stored, is reported as null
                // instead of thrown.
                return null;
            }
        }
    }
}
