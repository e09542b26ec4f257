/*
 * Brings locally stored resources in line with definitions received from the online backend,
 * running at most one synchronization at a time. The public entry point ties a cancellation token
 * to the session's Finished event, waits on a single-slot semaphore, and then runs icon and
 * web-app package synchronization concurrently with that token. Icon synchronization gathers icons
 * from three sources, filters them by server feature flags and hands them to the icon storage in
 * one call. Errors, cancellation included, are logged here and not passed on to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.Storage.Files.Resources;
using DorvaLin.Core.Storage.Files.WebApp;
using DorvaLin.Core.Storage.Metadata;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using IObjectTypeDefinition = DorvaLin.Core.DSL.Model.Data.IObjectTypeDefinition;

namespace DorvaLin.Core.Storage.Files
{
    /// <inheritdoc />
    internal class ResourceSynchronizer : IResourceSynchronizer
    {
        private static readonly ILogger Logger = LogManager.Get<ResourceSynchronizer>();

        private readonly IOnlineBackend _onlineBackend;
        private readonly ISession _session;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IResourceFileStorage _resourceFileStorage;
        private readonly IWebAppPackageRepository _webAppPackageRepository;
        /// <summary>
        /// Has a single slot, so a second call waits until the running one releases it in its
        /// finally block.
        /// </summary>
        private readonly SemaphoreSlim _synchronizationSemaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Only object types listed here contribute subtype icons; for example, a Document
        /// definition yields two icons, one for "memo" and one for "url", while an unlisted type
        /// yields none.
        /// </summary>
        private readonly Dictionary<ObjectTypeName, string[]> _objectTypeSubTypes = new Dictionary<ObjectTypeName, string[]>
        {
            [ObjectTypeNames.Address] = new[] { "company", "contactperson" },
            [ObjectTypeNames.Document] = new[] { "memo", "url" },
            [ObjectTypeNames.EMail] = new[] { "attachment" },
            [(ObjectTypeName)"ITDTASK"] = new[] { "milestone" },
            [(ObjectTypeName)"TASK"] = new[] { "ticket" },
        };

        /// <summary>
        /// Constructor.
        /// </summary>
        public ResourceSynchronizer(
            IOnlineBackend onlineBackend,
            ISession session,
            IServerFeatureSet serverFeatureSet,
            IResourceFileStorage resourceFileStorage,
            IWebAppPackageRepository webAppPackageRepository)
        {
            _onlineBackend = onlineBackend;
            _session = session;
            _serverFeatureSet = serverFeatureSet;
            _resourceFileStorage = resourceFileStorage;
            _webAppPackageRepository = webAppPackageRepository;
        }

        /// <inheritdoc />
        public async Task SynchronizeAsync(SynchronizedCraftyDefinitions craftyDefinitions)
        {
            // Cancelled when the session finishes, which aborts both the wait for the semaphore
            // and a synchronization already running.
            var cancellationTokenSource = new CancellationTokenSource();
            void OnLoggedOut(object sender, EventArgs eventArgs)
            {
                cancellationTokenSource.Cancel();
            }
            // Subscribed before waiting, so a logout while queued behind another synchronization
            // ends the wait instead of running a stale sync.
            _session.Finished += OnLoggedOut;
            
            try
            {
                await _synchronizationSemaphore.WaitAsync(cancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
                // The semaphore was not acquired on this path, so it must not be released; only
                // the handler is removed.
                _session.Finished -= OnLoggedOut;
                return;
            }

            try
            {
                await SynchronizeAsync(craftyDefinitions, cancellationTokenSource.Token);
            }
            catch (Exception e)
            {
                // Cancellation after the semaphore is acquired also ends up here as an
                // OperationCanceledException and is logged like any other failure.
                Logger.Error("Failed to synchronize resources", e);
            }
            finally
            {
                // Runs only after a successful wait, so each acquire is matched by exactly one
                // release whatever the outcome.
                _synchronizationSemaphore.Release();
                _session.Finished -= OnLoggedOut;
            }
        }

        /// <summary>
        /// Synchronizes local resources with online backend using transfered <paramref name="craftyDefinitions"/>.
        /// </summary>
        /// <param name="craftyDefinitions">Definitions retrieved from online-backend.</param>
        /// <param name="cancellationToken">Cancellation token for this execution.</param>
        private async Task SynchronizeAsync(SynchronizedCraftyDefinitions craftyDefinitions, CancellationToken cancellationToken)
        {
            // Both tasks start before either is awaited; if either faults, the exception reaches
            // the public method's catch once both have finished.
            await Task.WhenAll(
                SynchronizeCraftyIconsAsync(craftyDefinitions, cancellationToken),
                SynchronizeWebAppPackagesAsync(craftyDefinitions, cancellationToken));
        }

        /// <summary>
        /// Checks if enough resources are present for correct mobile application functioning.
        /// </summary>
        private async Task SynchronizeCraftyIconsAsync(SynchronizedCraftyDefinitions definitions, CancellationToken cancellationToken)
        {
            // With icon downloading unavailable the whole icon step is skipped, while package
            // synchronization still runs.
            if (!_serverFeatureSet.CraftyIconDownloading.IsAvailable)
                return;

            // The three sequences are lazy, and ToArray runs their feature checks and lookups
            // here; duplicates across the sources are not removed.
            CrossCraftyIcon[] allReferencedIcons = CollectReferencedIcons(definitions.ReferencedIcons)
                .Concat(CollectDataObjectSubTypeIcons(definitions.ObjectTypeDefinitions))
                .Concat(CollectFileIcons()).ToArray();

            // An empty set leads to no call to the icon storage.
            if (!allReferencedIcons.Any())
                return;

            await _resourceFileStorage.CraftyIcons.EnsureAllAvailableAsync(_onlineBackend, allReferencedIcons, cancellationToken);
        }

        private IEnumerable<CrossCraftyIcon> CollectReferencedIcons(IEnumerable<CrossCraftyIcon> craftyIcons)
        {
            bool iconPackageExists = _serverFeatureSet.CraftyIconPackageDownloading.IsAvailable;
            foreach (CrossCraftyIcon craftyIcon in craftyIcons)
            {
                // Icons of type Default are kept only when icon package downloading is available;
                // icons of any other type are always kept.
                if (iconPackageExists || craftyIcon.Type != CrossCraftyIconType.Default)
                    yield return craftyIcon;
            }
        }
        
        private IEnumerable<CrossCraftyIcon> CollectDataObjectSubTypeIcons(IEnumerable<IObjectTypeDefinition> objectTypeDefinitions)
        {
            foreach (IObjectTypeDefinition objectTypeDefinition in objectTypeDefinitions)
            {
                if (_objectTypeSubTypes.TryGetValue(objectTypeDefinition.ObjectType.Name, out string[] subTypeNames))
                {
                    foreach (string subTypeName in subTypeNames)
                        yield return objectTypeDefinition.Icons.RecordSubTypeIcon(subTypeName);
                }
            }
        }

        private IEnumerable<CrossCraftyIcon> CollectFileIcons()
        {
            // File-type icons are collected only when icon package downloading is available, the
            // same flag that admits Default icons above.
            if (!_serverFeatureSet.CraftyIconPackageDownloading.IsAvailable)
                yield break;
            
            foreach (string fileType in CrossCraftyFileIcons.SupportedFileTypes)
                yield return CrossCraftyFileIcons.Get(fileType);
        }

        private async Task SynchronizeWebAppPackagesAsync(SynchronizedCraftyDefinitions definitions, CancellationToken cancellationToken)
        {
            // Forwards the package content hash and custom widgets from the same definitions,
            // independent of the icon feature flags.
            await _webAppPackageRepository.UpdatePackagesAsync(
                definitions.ApiPackageContentHash,
                definitions.CustomWidgets,
                cancellationToken
            );
        }        
    }
}
