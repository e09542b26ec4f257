/*
 * Runs one metadata item through a fixed sequence: read the cached copy to get its etag, ask the
 * backend for the item with that etag, then write the result to the database. Subclasses supply
 * the four steps and can switch the whole run off through IsActive. Backend failures are sorted by
 * exact exception type: access-related ones delete the cached copy and other backend errors keep
 * it. Any other exception is logged and rethrown.
 */
using VelreRa.Logging;
using VelreRa.Rest;
using LorleRix.Backend.Interface;
using LorleRix.Backend.Interface.Http.Exception;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    public abstract class MetadataSynchronizerBase<T> : ISynchronizer
    {
        /// <summary>
        /// This is a static field in a generic class, so it is initialised once for each closed
        /// type T, and every subclass with the same T shares it.
        /// </summary>
        protected static readonly ILogger Logger = LogManager.Get<MetadataSynchronizerBase<T>>();
        /// <summary>
        /// Matched by exact runtime type in IsAccessRightException. A subclass of one of these
        /// counts as an ordinary backend error, and the cache is kept.
        /// </summary>
        private readonly IList<Type> _accessRightExceptions = new List<Type>()
        {
            typeof(UnauthenticatedException),
            typeof(BadRequestException),
            typeof(NotFoundException),
            typeof(ForbiddenException),
            typeof(InternalServerErrorException)
        };

        protected virtual bool IsActive => true;

        protected abstract Task<T> LoadStoredObject();

        protected abstract Task<T> LoadOnline(string cachedEtag, CancellationToken? cancellationToken);

        protected abstract Task StoreOffline(T updatedObject);

        protected abstract Task RemoveCachedObject();

        protected IOnlineBackend OnlineBackend { get; }

        protected IMetadataDatabaseHandler MetadataDatabaseHandler { get; }

        protected MetadataSynchronizerBase(IOnlineBackend onlineBackend, IMetadataDatabaseHandler metadataDatabaseHandler)
        {
            OnlineBackend = onlineBackend;
            MetadataDatabaseHandler = metadataDatabaseHandler;
        }

        public async Task Run(CancellationToken? cancellationToken)
        {
            if (!IsActive)
            {
                return;
            }

            try
            {
                // The stored copy is read first so that its etag can go with the online call. A
                // NotModifiedException from that call is swallowed below, and nothing is written.
                var cachedEtag = await LoadCachedEtag();
                var updatedObject = await LoadOnline(cachedEtag, cancellationToken);
                await StoreOffline(updatedObject);
            }
            catch (OfflineNotFoundException)
            {
            }
            catch (NotModifiedException)
            {
            }
            catch (BackendException exception)
            {
                if (IsAccessRightException(exception))
                {
                    if (exception is ForbiddenException)
                    {
                        Logger.Info($"Loaded metadata {typeof(T)} is invalidated due to missing permission to access metadata");
                    }
                    else
                    {
                        Logger.Info($"Loaded metadata {typeof(T)} is invalidated due to missing permission to access metadata - User Exception {exception}");
                    }
                    // An exception thrown here leaves Run directly, because sibling catch clauses
                    // of the same try do not catch it, so the error log in the last clause is
                    // skipped.
                    await RemoveCachedObject();
                }
                else
                {
                    Logger.Info($"Loaded metadata {typeof(T)} still valid");
                }
            }
            catch (Exception exception)
            {
                Logger.Error($"Loading Metadata failed {exception.Message}");
                throw;
            }
        }

        private async Task<string> LoadCachedEtag()
        {
            try
            {
                T storedObject = await LoadStoredObject();
                // The stored value must implement IETagObject. Otherwise the cast throws and Run
                // reaches its general catch.
                return ((IETagObject)storedObject).ETag;
            }
            catch (OfflineNotFoundException)
            {
                // When nothing is cached, an empty etag is passed to the online load.
                return string.Empty;
            }
        }

        private bool IsAccessRightException(BackendException exception)
        {
            return _accessRightExceptions.Contains(exception.GetType());
        }
    }
}
