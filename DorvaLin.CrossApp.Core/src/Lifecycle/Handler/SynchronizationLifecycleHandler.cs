/*
 * Runs background offline and metadata synchronization across the app's lifecycle. Lifecycle
 * callbacks start or stop listening to a repeating timer and to network-change events. Each
 * trigger ends in StartSynchronizationAsync or the timer callback, which run the sync passes on a
 * new task through the dispatcher. The offline pass picks a full or quick sync from the elapsed
 * interval, a pending-full flag, the start flags and the network type. The metadata pass runs at
 * most daily unless forced, then syncs resources and may offer a session restart. The two
 * last-sync timestamps and the pending flag are the shared state, cleared on login, logout or
 * failure.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Util;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Storage.Common.Sync;
using DorvaLin.Core.Storage.Files;
using DorvaLin.Core.Storage.Metadata;
using DorvaLin.CrossApp.Core.Session;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.CrossApp.Core.Lifecycle.Handler
{
    public sealed class SynchronizationLifecycleHandler : ILifecycleHandler, IDisposable
    {
        private static readonly ILogger Logger = LogManager.Get<SynchronizationLifecycleHandler>();
        /// <summary>
        /// The same 30 minutes is both the timer period and the minimum gap between full offline
        /// syncs in FullOfflineSyncIntervalElapsed.
        /// </summary>
        private static readonly TimeSpan OfflineSyncTimerInterval = TimeSpan.FromMinutes(30);
        /// <summary>
        /// Minimum gap between metadata syncs unless the start flags force one.
        /// </summary>
        private static readonly TimeSpan MetadataSyncTimerInterval = TimeSpan.FromDays(1);

        private readonly ISynchronizationManager _synchronizationManager;
        private readonly IMetadataSynchronizer _metadataSynchronizer;
        private readonly IResourceSynchronizer _resourceSynchronizer;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        private readonly IApplicationStates _applicationStates;
        private readonly ISettings _settings;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly ICrossDispatcher _crossDispatcher;
        private readonly IDefinitionRepository _definitionRepository;
        private readonly IWindowManager _windowManager;
        private readonly IInternalAppViewModel _internalAppViewModel;
        private readonly ITimer _offlineSyncTimer;

        /// <summary>
        /// Lets StartListening and StopListening be called repeatedly while attaching the timer and
        /// the event handler at most once.
        /// </summary>
        private bool _listening;
        /// <summary>
        /// Set when a full sync was due but the network did not allow it, so later passes keep
        /// choosing a full sync until one is queued successfully.
        /// </summary>
        private bool _fullOfflineSyncScheduled;
        /// <summary>
        /// A null value makes the next check treat the full-sync interval as elapsed.
        /// </summary>
        private DateTime? _lastFullOfflineSyncTime;
        private DateTime? _lastMetadataSyncTime;

        private bool OfflineSyncEnabled => _settings.OfflineEnabled.Value;
        private bool OfflineSyncViaMobileNetworkEnabled => _settings.MobileSyncEnabled.Value;

        internal SynchronizationLifecycleHandler(ISynchronizationManager synchronizationManager, IMetadataSynchronizer metadataSynchronizer, IResourceSynchronizer resourceSynchronizer, ITimerFactory timerFactory, IDateTimeInfoProvider dateTimeInfoProvider, IApplicationStates applicationStates, ISettings settings, IDeviceInfoProvider deviceInfoProvider, ICrossDispatcher crossDispatcher, IDefinitionRepository definitionRepository, IWindowManager windowManager, IInternalAppViewModel internalAppViewModel)
        {
            _synchronizationManager = synchronizationManager;
            _metadataSynchronizer = metadataSynchronizer;
            _resourceSynchronizer = resourceSynchronizer;
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _applicationStates = applicationStates;
            _settings = settings;
            _deviceInfoProvider = deviceInfoProvider;
            _crossDispatcher = crossDispatcher;
            _definitionRepository = definitionRepository;
            _windowManager = windowManager;
            _internalAppViewModel = internalAppViewModel;

            // The timer is created here but only runs between StartListening and StopListening.
            _offlineSyncTimer = timerFactory.CreateTimer(OnOfflineSyncTimerPassed, (int)OfflineSyncTimerInterval.TotalMilliseconds, true);
        }

        public Task OnLoginAsync()
        {
            // Clearing this makes the next metadata check count the interval as elapsed.
            _lastMetadataSyncTime = null;
            // The stored value is read as ticks. A stored 0 gives DateTime.MinValue, so the first
            // check after login finds the full interval elapsed.
            _lastFullOfflineSyncTime = new DateTime(_applicationStates.LastSyncedTimestamp.Value);
            return Task.CompletedTask;
        }

        public async Task OnAppMainStartedAsync()
        {
            StartListening();

            // Metadata sync is forced here, but offline sync still runs only if a full sync is
            // due, because the quick-sync flag is not set.
            await StartSynchronizationAsync(SynchronizationLifecycleStartFlags.StartMetadataSyncEvenIfIntervalNotElapsed).ConfigureAwait(false);
        }

        public async Task OnAppMainGetIntoForegroundAsync()
        {
            StartListening();

            // On return to the foreground, neither pass is forced; each runs only if its own
            // interval has elapsed.
            await StartSynchronizationAsync(SynchronizationLifecycleStartFlags.StartSyncOnlyIfIntervalsElapsed).ConfigureAwait(false);
        }

        public void OnAppMainGetIntoBackground()
        {
            StopListening();
        }

        public Task OnLogoutAsync()
        {
            StopListening();

            _lastMetadataSyncTime = null;

            // Cancellation is not awaited, so logout completes without waiting for a running sync
            // to stop.
            _synchronizationManager.CancelSynchronization().Forget();

            return Task.CompletedTask;
        }

        private void StartListening()
        {
            if (_listening)
                return;

            _offlineSyncTimer.Start();
            _deviceInfoProvider.NetworkConnectionTypeChanged += OnNetworkConnectionTypeChanged;

            _listening = true;
        }

        private void StopListening()
        {
            if (!_listening)
                return;

            _offlineSyncTimer.Stop();
            _deviceInfoProvider.NetworkConnectionTypeChanged -= OnNetworkConnectionTypeChanged;

            _listening = false;
        }

        private void OnNetworkConnectionTypeChanged(object sender, NetworkConnectionTypeChangedEventArgs eventArgs)
        {
            // Losing the connection starts nothing. Any other change allows a quick offline sync
            // even within the interval, while metadata stays gated by its daily interval.
            if (eventArgs.NewType == NetworkConnectionType.NotAvailable)
                return;

            StartSynchronizationAsync(SynchronizationLifecycleStartFlags.StartOfflineQuickSyncEvenIfIntervalNotElapsed).Forget();
        }

        private async Task StartSynchronizationAsync(SynchronizationLifecycleStartFlags flags)
        {
            // Both passes start together, and the returned task completes when both have finished.
            await _crossDispatcher.ExecuteInNewTaskAsync(() =>
            {
                return Task.WhenAll(
                    SynchronizeOfflineAsync(flags),
                    SynchronizeMetadataAsync(flags)
                );
            }).ConfigureAwait(false);
        }

        private void OnOfflineSyncTimerPassed()
        {
            // A timer tick runs only the offline pass, and only when a full sync is due or
            // pending.
            _crossDispatcher.ExecuteInNewTaskAsync(() =>
            {
                return SynchronizeOfflineAsync(SynchronizationLifecycleStartFlags.StartSyncOnlyIfIntervalsElapsed);
            }).Forget();
        }

        private async Task SynchronizeOfflineAsync(SynchronizationLifecycleStartFlags flags)
        {
            if (!OfflineSyncEnabled)
                return;

            SyncType syncType;
            // Example: if the last full sync was 10 minutes ago and none is pending, a network
            // change gives Quick, while a timer tick returns without syncing.
            if (_fullOfflineSyncScheduled || FullOfflineSyncIntervalElapsed())
                syncType = SyncType.Full;
            else if (flags.HasFlag(SynchronizationLifecycleStartFlags.StartOfflineQuickSyncEvenIfIntervalNotElapsed))
                syncType = SyncType.Quick;
            else
                return;

            // If a full sync is not allowed on the current network, it is marked pending and
            // downgraded to quick when any connection exists. A quick sync is refused only when
            // there is no connection.
            if (!IsAllowedOnCurrentNetwork(syncType))
            {
                if (syncType == SyncType.Full)
                {
                    _fullOfflineSyncScheduled = true;
                    if (IsAllowedOnCurrentNetwork(SyncType.Quick))
                        syncType = SyncType.Quick;
                    else
                        return;
                }
                else
                {
                    return;
                }
            }

            // Recorded before the await, so a pass started while this one is queued already sees
            // the interval as not elapsed.
            if (syncType == SyncType.Full)
                _lastFullOfflineSyncTime = _dateTimeInfoProvider.Now;

            try
            {
                var syncConfig = new SyncConfig(syncType, SyncScope.Full, SyncTrigger.Background);
                await _synchronizationManager.QueueSync(syncConfig).ConfigureAwait(false);

                // Only a successfully queued full sync clears the pending flag; a quick fallback
                // leaves it set.
                if (syncType == SyncType.Full)
                    _fullOfflineSyncScheduled = false;
            }
            catch (Exception e)
            {
                // Clearing the time makes the next trigger attempt a full sync again, even if the
                // failed sync was quick.
                _lastFullOfflineSyncTime = null;

                Logger.Error("Offline synchronization failed", e);
            }
        }

        private bool FullOfflineSyncIntervalElapsed()
        {
            // Example: last full sync at 09:00 is not elapsed at 09:29 but is at 09:30, since the
            // comparison is inclusive.
            return !_lastFullOfflineSyncTime.HasValue || (_dateTimeInfoProvider.Now - _lastFullOfflineSyncTime.Value >= OfflineSyncTimerInterval);
        }

        private bool IsAllowedOnCurrentNetwork(SyncType syncType)
        {
            if (!_deviceInfoProvider.NetworkConnectionAvailable)
                return false;

            if (syncType == SyncType.Quick)
                return true;

            // A full sync needs at least Wifi, or just Mobile when the mobile sync setting is on.
            var minNetworkConnectType = OfflineSyncViaMobileNetworkEnabled ? NetworkConnectionType.Mobile : NetworkConnectionType.Wifi;
            return _deviceInfoProvider.IsNetworkConnectionAtLeast(minNetworkConnectType);
        }

        private async Task SynchronizeMetadataAsync(SynchronizationLifecycleStartFlags flags)
        {
            // Skips when there is no connection, or when less than a day has passed and the caller
            // did not force metadata sync.
            if (!_deviceInfoProvider.NetworkConnectionAvailable || (!MetadataSynchronizationIntervalElapsed() && !flags.HasFlag(SynchronizationLifecycleStartFlags.StartMetadataSyncEvenIfIntervalNotElapsed)))
                return;

            // Set before the await, like the offline timestamp, so overlapping triggers skip
            // rather than start a second metadata sync.
            _lastMetadataSyncTime = _dateTimeInfoProvider.Now;

            try
            {
                var result = await _metadataSynchronizer.SynchronizeAsync().ConfigureAwait(false);
                // An unsuccessful result clears the time so the next trigger retries, without
                // logging an error.
                if (!result.Success)
                {
                    _lastMetadataSyncTime = null;
                    return;
                }
                // Resources for the synchronized definitions are fetched only when offline sync is
                // enabled.
                if (OfflineSyncEnabled)
                    await _resourceSynchronizer.SynchronizeAsync(result.CraftyDefinitions).ConfigureAwait(false);

                if (CraftyDefinitionsChanged(result.CraftyDefinitions))
                    ShowReloadCustomizationsBanner();
            }
            catch (Exception e)
            {
                _lastMetadataSyncTime = null;

                Logger.Error("Metadata synchronization failed", e);
            }
        }

        private bool MetadataSynchronizationIntervalElapsed()
        {
            return !_lastMetadataSyncTime.HasValue || (_dateTimeInfoProvider.Now - _lastMetadataSyncTime.Value >= MetadataSyncTimerInterval);
        }

        private bool CraftyDefinitionsChanged(SynchronizedCraftyDefinitions synchronizedCraftyDefinitions)
        {
            // Counts as changed only when an update is reported, both versions carry
            // TenantLastModified and the two differ. A missing value on either side counts as
            // unchanged.
            if (!synchronizedCraftyDefinitions.Updated)
                return false;

            if (synchronizedCraftyDefinitions.Version?.TenantLastModified == null || _definitionRepository.Version?.TenantLastModified == null)
                return false;

            return synchronizedCraftyDefinitions.Version.TenantLastModified != _definitionRepository.Version.TenantLastModified;
        }

        private void ShowReloadCustomizationsBanner()
        {
            // The banner's command ends the current session with a restart reason.
            _windowManager.ShowBanner(new BannerViewModel(Strings.NotificationNewCustomizationsAvailable, new SimpleCommand(RestartSession)));
        }

        private void RestartSession()
        {
            // The session finish is not awaited, so the command returns immediately.
            _internalAppViewModel.FinishSessionAsync(AppSessionFinishReason.Restart).Forget();
        }

        public void Dispose()
        {
            // Dispose only detaches the timer and the network handler; it does not cancel a
            // running sync.
            StopListening();
        }

        /// <summary>
        /// Zero means no override. The other values can be combined and are tested with HasFlag by
        /// the offline and metadata passes.
        /// </summary>
        [Flags]
        private enum SynchronizationLifecycleStartFlags
        {
            StartSyncOnlyIfIntervalsElapsed = 0,
            StartMetadataSyncEvenIfIntervalNotElapsed = 1,
            StartOfflineQuickSyncEvenIfIntervalNotElapsed = 2,
        }
    }
}
