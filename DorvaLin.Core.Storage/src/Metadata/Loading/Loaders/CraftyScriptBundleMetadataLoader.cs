/*
 * Serves script bundle metadata for one bundle reference by handing calls to one of two nested
 * loaders, picked on first use by whether a bundle hash was given. The outer class binds its
 * reference and hash into two delegates, one that resolves the storage entry and one that fetches
 * from the online backend, and passes both to the chosen loader. Get and refresh calls go through
 * that loader, while clearing removes the stored entry directly.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity.Crafty.Scripting;
using LorleRix.Backend;
using DorvaLin.Core.Storage.Metadata.Storage;

namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
    internal class CraftyScriptBundleMetadataLoader : IMetadataLoader<CraftyScriptBundle>
    {
        private readonly IMetadataLoaderController _loaderController;
        private readonly IMetadataStorageRepository _metadataStorageRepository;
        private readonly IOnlineBackend _onlineBackend;
        private readonly string _scriptBundleRef;
        private readonly string _scriptBundleHash;

        private IMetadataLoader<CraftyScriptBundle> _loader;
        /// <summary>
        /// Built on first access and reused afterwards; because the hash field is readonly, the
        /// choice of loader never changes for an instance.
        /// </summary>
        private IMetadataLoader<CraftyScriptBundle> Loader => _loader ?? (_loader = CreateLoader());

        public CraftyScriptBundleMetadataLoader(IMetadataLoaderController loaderController, IMetadataStorageRepository metadataStorageRepository, IOnlineBackend onlineBackend, string scriptBundleRef, string scriptBundleHash)
        {
            _loaderController = loaderController;
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;
            _scriptBundleRef = scriptBundleRef;
            _scriptBundleHash = scriptBundleHash;
        }

        public async Task<CraftyScriptBundle> GetAsync(string knownEtag = null, CancellationToken? cancellationToken = default(CancellationToken?)) => await Loader.GetAsync(knownEtag, cancellationToken);

        public async Task<MetadataLoaderRefreshResult<CraftyScriptBundle>> RefreshAsync(CancellationToken? cancellationToken = default(CancellationToken?)) => await Loader.RefreshAsync(cancellationToken);

        /// <summary>
        /// Goes straight to storage without touching Loader, so clearing does not create the nested
        /// loader.
        /// </summary>
        public async Task ClearAsync() => await GetStorage().RemoveAsync();

        private IMetadataLoader<CraftyScriptBundle> CreateLoader()
        {
            // A null or empty hash gives no version to pin to, so the loader without a hash is
            // used.
            if (string.IsNullOrEmpty(_scriptBundleHash))
            {
                return new CraftyScriptBundleWithoutHashMetadataLoader(_loaderController, GetStorage, LoadOnlineAsync);
            }

            return new CraftyScriptBundleWithHashMetadataLoader
            (
                _loaderController,
                _scriptBundleHash,
                GetStorage,
                LoadOnlineAsync
            );
        }

        /// <summary>
        /// Both nested loaders receive this method as their online delegate, so each request
        /// carries this instance's reference and hash, even when the hash is empty.
        /// </summary>
        private async Task<CraftyScriptBundle> LoadOnlineAsync(string knownEtag, CancellationToken? cancellationToken) => 
            await _onlineBackend.GetCraftyScriptBundle(_scriptBundleRef, _scriptBundleHash, knownEtag, cancellationToken);

        /// <summary>
        /// Resolved from the repository on every call rather than kept in a field.
        /// </summary>
        private IMetadataStorage<CraftyScriptBundle> GetStorage() => _metadataStorageRepository.GetCraftyScriptBundle(_scriptBundleRef);

        /// <summary>
        /// Loader pinned to a known bundle hash, which it compares against the stored bundle's
        /// ETag.
        /// </summary>
        private class CraftyScriptBundleWithHashMetadataLoader : CachingMetadataLoader<CraftyScriptBundle>
        {
            private readonly Func<IMetadataStorage<CraftyScriptBundle>> _getStorageFunc;
            private readonly Func<string, CancellationToken?, Task<CraftyScriptBundle>> _loadOnlineFunc;
            private readonly string _scriptBundleHash;

            public CraftyScriptBundleWithHashMetadataLoader
            (
                IMetadataLoaderController loaderController,
                string scriptBundleHash,
                Func<IMetadataStorage<CraftyScriptBundle>> getStorageFunc,
                Func<string, CancellationToken?, Task<CraftyScriptBundle>> loadOnlineFunc
            )
                : base(loaderController)
            {
                _getStorageFunc = getStorageFunc;
                _loadOnlineFunc = loadOnlineFunc;
                _scriptBundleHash = scriptBundleHash;
            }

            protected override IMetadataStorage<CraftyScriptBundle> GetStorage() => _getStorageFunc();

            protected override async Task<CraftyScriptBundle> GetCachedAsync(CancellationToken? cancellationToken)
            {
                var storedBundle = await Storage.LoadAsync();

                // Stored data counts as a hit only when its ETag equals the expected hash under
                // ordinal comparison. For example, with an expected hash of "a1", a stored "a1" is
                // returned, while a stored "a2", an empty ETag or nothing stored at all throws.
                if (string.IsNullOrEmpty(storedBundle?.ETag) || !string.Equals(storedBundle.ETag, _scriptBundleHash))
                {
                    throw new MetadataNotStoredException();
                }

                return storedBundle;
            }

            protected override async Task<CraftyScriptBundle> LoadOnlineAsync(string knownEtag = null, CancellationToken? cancellationToken = default(CancellationToken?)) =>
                await _loadOnlineFunc(knownEtag, cancellationToken);

            /// <summary>
            /// A refresh needs both the base rule and a stored ETag that differs from the pinned
            /// hash, so a bundle already stored at that hash is not refreshed.
            /// </summary>
            protected override bool ShouldRefresh(string storedEtag) => base.ShouldRefresh(storedEtag) && storedEtag != _scriptBundleHash;
        }

        /// <summary>
        /// Used when no hash is known; it only supplies storage and the online fetch, and leaves
        /// the choice between cache and online to its base class.
        /// </summary>
        private class CraftyScriptBundleWithoutHashMetadataLoader : CachePreferredMetadataLoader<CraftyScriptBundle>
        {
            private readonly Func<IMetadataStorage<CraftyScriptBundle>> _getStorageFunc;
            private readonly Func<string, CancellationToken?, Task<CraftyScriptBundle>> _loadOnlineFunc;

            public CraftyScriptBundleWithoutHashMetadataLoader
            (
                IMetadataLoaderController loaderController,
                Func<IMetadataStorage<CraftyScriptBundle>> getStorageFunc,
                Func<string, CancellationToken?, Task<CraftyScriptBundle>> loadOnlineFunc
            )
                : base(loaderController)
            {
                _getStorageFunc = getStorageFunc;
                _loadOnlineFunc = loadOnlineFunc;
            }

            protected override IMetadataStorage<CraftyScriptBundle> GetStorage() => _getStorageFunc();

            protected override async Task<CraftyScriptBundle> LoadOnlineAsync(string knownEtag = null, CancellationToken? cancellationToken = default(CancellationToken?)) =>
                await _loadOnlineFunc(knownEtag, cancellationToken);
        }
    }
}
