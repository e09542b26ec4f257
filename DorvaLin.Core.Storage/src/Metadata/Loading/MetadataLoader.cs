/*
 * Refreshes locally stored metadata from an online source and reports whether it was updated, left
 * unchanged or deleted. RefreshAsync reads the stored etag and passes it to the subclass's
 * LoadOnlineAsync. It then stores the result unless CanStore rejects it. Backend exceptions become
 * result types or metadata-specific exceptions. MetadataLoaderRefreshResult pairs that outcome
 * with a delegate that produces the matching metadata when asked.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Metadata.Storage;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Metadata.Loading
{
    internal abstract class MetadataLoader<TMetadata> : IMetadataLoader<TMetadata> where TMetadata : class, IETagObject
    {
        /// <summary>
        /// Set by GetStorage the first time Storage is read, then reused.
        /// </summary>
        private IMetadataStorage<TMetadata> _storage;

        public abstract Task<TMetadata> GetAsync(
            string knownEtag = null,
            CancellationToken? cancellationToken = null);

        protected abstract IMetadataStorage<TMetadata> GetStorage();

        protected abstract Task<TMetadata> LoadOnlineAsync(
            string knownEtag = null,
            CancellationToken? cancellationToken = null);

        protected IMetadataStorage<TMetadata> Storage => _storage ?? (_storage = GetStorage());

        public async Task<MetadataLoaderRefreshResult<TMetadata>> RefreshAsync(CancellationToken? cancellationToken = null)
        {
            // A token that is already cancelled stops the refresh before any storage read.
            cancellationToken?.ThrowIfCancellationRequested();

            try
            {
                // Null when nothing is stored or the stored value is the refresh marker.
                var storedEtag = await LoadStoredEtagAsync();
                if (!ShouldRefresh(storedEtag))
                {
                    // Caught by the NotModifiedException handler below, so a skipped refresh gives
                    // the same NotUpdated result as a NotModifiedException from LoadOnlineAsync.
                    throw new NotModifiedException();
                }

                var metadata = await LoadOnlineAsync(storedEtag, cancellationToken);

                cancellationToken?.ThrowIfCancellationRequested();

                if (!CanStore(metadata))
                {
                    // Rejected metadata is not stored, and the caller gets whatever is already in
                    // storage.
                    return MetadataLoaderRefreshResult<TMetadata>.CreateNotUpdated(Storage.LoadAsync);
                }

                await Storage.StoreAsync(metadata);

                return MetadataLoaderRefreshResult<TMetadata>.CreateUpdated(metadata);
            }
            catch (NotModifiedException)
            {
                // Storage.LoadAsync is passed as a delegate, not awaited, so stored metadata is
                // read only when GetRefreshedMetadataAsync is called.
                return MetadataLoaderRefreshResult<TMetadata>.CreateNotUpdated(Storage.LoadAsync);
            }
            catch (NotFoundException)
            {
                // A NotFoundException discards the stored copy, and the Deleted result then yields
                // null.
                await Storage.RemoveAsync();
                return MetadataLoaderRefreshResult<TMetadata>.CreateDeleted();
            }
            catch (NotSupportedOnBackendException)
            {
                throw new MetadataNotSupportedException();
            }
            catch (OperationCanceledException)
            {
                // Rethrown unwrapped so cancellation is not turned into MetadataLoadingException
                // by the general handler below.
                throw;
            }
            catch (Exception ex)
            {
                throw new MetadataLoadingException("Failed to update metadata", ex);
            }
        }

        public async Task ClearAsync()
        {
            await Storage.RemoveAsync();
        }

        private async Task<string> LoadStoredEtagAsync()
        {
            try
            {
                var eTag = await Storage.LoadEtagAsync();
                // The stored value "to_be_refreshed" counts as no etag, so LoadOnlineAsync
                // receives null.
                return eTag != "to_be_refreshed" ? eTag : null;
            }
            catch (MetadataNotStoredException)
            {
                // Nothing stored yet also gives a null etag.
                return null;
            }
        }

        /// <summary>
        /// By default every loaded result is stored; an override returning false leaves storage
        /// unchanged.
        /// </summary>
        protected virtual bool CanStore(TMetadata metadata)
        {
            return true;
        }

        /// <summary>
        /// By default every call loads online; returning false skips LoadOnlineAsync entirely.
        /// </summary>
        protected virtual bool ShouldRefresh(string storedEtag)
        {
            return true;
        }
    }

    /// <summary>
    /// Holds the refresh outcome and a delegate that yields the metadata for that outcome: new
    /// data, stored data, or null.
    /// </summary>
    internal sealed class MetadataLoaderRefreshResult<TMetadata> where TMetadata : class, IETagObject
    {
        private readonly Func<Task<TMetadata>> _getRefreshedMetadataFunc;

        public MetadataLoaderRefreshResultType Type { get; }

        public static MetadataLoaderRefreshResult<TMetadata> CreateNotUpdated(Func<Task<TMetadata>> getMetadataFunc)
        {
            return new MetadataLoaderRefreshResult<TMetadata>(MetadataLoaderRefreshResultType.NotUpdated, getMetadataFunc);
        }

        public static MetadataLoaderRefreshResult<TMetadata> CreateUpdated(TMetadata updatedMetadata)
        {
            return new MetadataLoaderRefreshResult<TMetadata>(MetadataLoaderRefreshResultType.Updated, () => Task.FromResult(updatedMetadata));
        }

        public static MetadataLoaderRefreshResult<TMetadata> CreateDeleted()
        {
            return new MetadataLoaderRefreshResult<TMetadata>(MetadataLoaderRefreshResultType.Deleted, () => Task.FromResult<TMetadata>(null));
        }

        private MetadataLoaderRefreshResult(MetadataLoaderRefreshResultType type, Func<Task<TMetadata>> getRefreshedMetadataFunc)
        {
            _getRefreshedMetadataFunc = getRefreshedMetadataFunc;
            Type = type;
        }

        /// <summary>
        /// The delegate runs on every call; for NotUpdated each call reads storage again.
        /// </summary>
        public Task<TMetadata> GetRefreshedMetadataAsync() => _getRefreshedMetadataFunc();
    }
}
