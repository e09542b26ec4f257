/*
 * Loads the effective crafty app settings for one app id through its own GetAsync flow. Without a
 * caller ETag, it first reads the stored copy to borrow that copy's ETag, then always queries the
 * backend. Fresh values are returned at once, while their storage write is queued on the loader
 * controller. Not-modified and no-connection replies fall back to the stored copy where one was
 * read.
 */
namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using DorvaLin.Core.Storage.Metadata.Storage;

    using LorleRix.Backend;
    using LorleRix.Backend.Exceptions;
    using LorleRix.DomainEntity.Crafty.Settings;

    /// <summary>
    /// Loader for crafty app settings
    /// </summary>
    internal class EffectiveCraftyAppSettingsMetadataLoader : MetadataLoader<CraftyAppSettingValues>
    {
        private readonly IMetadataLoaderController _loaderController;
        private readonly IMetadataStorageRepository _metadataStorageRepository;
        private readonly IOnlineBackend _onlineBackend;
        /// <summary>
        /// Keys both the storage entry and the backend request.
        /// </summary>
        private readonly string _appId;

        public EffectiveCraftyAppSettingsMetadataLoader(
            IMetadataLoaderController loaderController,
            IMetadataStorageRepository metadataStorageRepository,
            IOnlineBackend onlineBackend,
            string appId)
        {
            _loaderController = loaderController;
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;
            _appId = appId;
        }

        protected override IMetadataStorage<CraftyAppSettingValues> GetStorage()
        {
            return _metadataStorageRepository.GetEffectiveCraftyAppSettings(_appId);
        }

        public override async Task<CraftyAppSettingValues> GetAsync(
            string knownEtag = null,
            CancellationToken? cancellationToken = null)
        {
            string currentETag = knownEtag;
            CraftyAppSettingValues onlineValues = null;

            // initially try to find in storage
            if (string.IsNullOrEmpty(currentETag))
            {
                // This runs only when the caller gave no ETag. Storage failures, such as nothing
                // being stored, are swallowed and leave onlineValues null. A copy that does load
                // stays in onlineValues even if its ETag is empty.
                try
                {
                    onlineValues = await Storage.LoadAsync();
                    if (!string.IsNullOrEmpty(onlineValues?.ETag))
                    {
                        currentETag = onlineValues.ETag;
                    }
                }
                catch
                {
                    // ignored
                }
            }

            try
            {
                // work with the ETag loaded in cached crafty app object, if we have one
                onlineValues = await LoadOnlineAsync(currentETag, cancellationToken);

                // The write is queued rather than awaited, so callers need not wait on storage,
                // and a cancelled token skips the write.
                EnqueueBackgroundOperation(
                    async token =>
                        {
                            token.ThrowIfCancellationRequested();
                            await Storage.StoreAsync(onlineValues);
                        });
                // intentionally return the value loaded online, as it's bound to be most current
                return onlineValues;
            }
            catch (NotModifiedException)
            {
                // A match on the caller's own ETag is signalled as MetadataNotModifiedException.
                // Otherwise the ETag came from storage: if the stored ETag is "a" and the server
                // reports not modified, the stored object in onlineValues is returned.
                if (!string.IsNullOrEmpty(knownEtag))
                {
                    throw new MetadataNotModifiedException();
                }

                return onlineValues;
            }
            catch (NoConnectionException noCnEx)
            {
                try
                {
                    // onlineValues keeps the copy read above because the failed call never
                    // assigned it. With a caller ETag it is null, so storage is read now.
                    return onlineValues ?? await Storage.LoadAsync();
                }
                catch (MetadataNotStoredException)
                {
                    throw new MetadataLoadingException("Failed to load fallback crafty app settings", noCnEx);
                }
            }
            catch (OperationCanceledException)
            {
                // This keeps cancellation out of the general wrapping below.
                throw;
            }
            catch (Exception ex)
            {
                throw new MetadataLoadingException("Failed to load crafty app settings", ex);
            }
        }

        protected override async Task<CraftyAppSettingValues> LoadOnlineAsync(
            string knownEtag = null,
            CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetEffectiveCraftyAppSettings(_appId, knownEtag, cancellationToken);
        }

        private void EnqueueBackgroundOperation(
            Func<CancellationToken, Task> operation)
        {
            _loaderController.EnqueueBackgroundUpdate(operation);
        }
    }
}
