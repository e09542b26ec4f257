/*
 * Keeps a paired watch's content in step with the server during a login session. Login activates
 * the watch session once and checks that the watch is reachable. It then either wires
 * server-connection changes, watch sync requests and a repeating timer to a throttled sync, or
 * runs a single sync without them when the watch feature is off. Every path ends in
 * SynchronizeAsync, which records the time of each successful sync so the five-minute throttle can
 * skip triggers that arrive too soon. Logout unwires what login wired, cancels a sync in flight
 * through the shared token source, and sends empty content to the watch.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Util;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Watch;
using DorvaLin.Core.Watch.Connectivity;
using DorvaLin.Core.Watch.Content;

namespace DorvaLin.CrossApp.Core.Lifecycle.Handler
{
    /// <summary>
    ///     Handles initiating watch synchronisation after login or foregrounding.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///         After a successful login this handler will initiate a watch synchronisation if the watch is available.
    ///         It also starts a periodic sync timer which will trigger new synchronisations at regular intervals.
    ///     </para>
    /// </remarks>
    public class WatchSynchronizationLifecycleHandler : LifecycleHandlerBase
    {
        /// <summary>
        /// 300000 ms is five minutes; it sets both the timer period and the minimum gap
        /// PeriodicSyncIntervalPassed requires between throttled syncs.
        /// </summary>
        private const int PERIODIC_SYNC_INTERVAL = 300000; // milliseconds

        private static readonly ILogger Logger = LogManager.Get<WatchSynchronizationLifecycleHandler>();

        /// <summary>
        /// If activation throws, _sessionActivated stays false, so a later call acquires this lock
        /// and tries again.
        /// </summary>
        private readonly AsyncLock _activationLock;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IFeatureSet _featureSet;

        private readonly IAsyncTimer _periodicSyncTimer;
        private readonly IWatchConnection _watchConnection;
        private readonly IWatchContentSynchronizer _watchContentSynchronizer;

        /// <summary>
        /// Holds a source only while a synchronizer call runs, so StopRunningSynchronization can
        /// cancel it; it is reset to null when that call ends.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Null makes the next throttle check pass at once; it changes only after a successful
        /// sync.
        /// </summary>
        private DateTime? _lastSync;
        private bool _sessionActivated;
        /// <summary>
        /// Set by both login branches once the watch was reachable; logout cleans up only when it
        /// is true.
        /// </summary>
        private bool _synchronizationStarted;

        public WatchSynchronizationLifecycleHandler(
            IDeviceInfoProvider deviceInfoProvider,
            ITimerFactory timerFactory,
            IDateTimeInfoProvider dateTimeInfoProvider,
            IWatchConnection watchConnection,
            IFeatureSet featureSet,
            IWatchContentSynchronizer watchContentSynchronizer)
        {
            _deviceInfoProvider = deviceInfoProvider;
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _watchConnection = watchConnection;
            _featureSet = featureSet;
            _watchContentSynchronizer = watchContentSynchronizer;

            // The timer is only created here; OnLoginAsync starts it and OnLogoutAsync stops it.
            _periodicSyncTimer = timerFactory.CreateAsyncTimer(PERIODIC_SYNC_INTERVAL, true);
            _periodicSyncTimer.TimerAction += OnPeriodicSync;

            _activationLock = new AsyncLock();
        }

        public override async Task OnLoginAsync()
        {
            if (await IsWatchAvailableAsync())
            {
                if (_featureSet.Watch.IsAvailable)
                {
                    Logger.Info("Starting watch synchronization");

                    // Clearing the previous session's time lets the SynchronizeIfRequiredAsync
                    // call below run immediately.
                    _lastSync = null;

                    _deviceInfoProvider.ServerConnectionStateChanged += OnServerConnectionStateChanged;
                    _watchConnection.SyncRequested += OnSyncRequested;

                    _periodicSyncTimer.Start();
                    _synchronizationStarted = true;

                    await SynchronizeIfRequiredAsync();
                }
                else
                {
                    // With the watch feature off, this single sync runs with no events, timer or
                    // later syncs wired up; logout still clears what it sent.
                    _synchronizationStarted = true;
                    await SynchronizeAsync();
                }
            }
        }

        public override async Task OnAppMainGetIntoForegroundAsync()
        {
            // With the feature off, foregrounding never repeats the single sync that login ran.
            if (!_featureSet.Watch.IsAvailable)
            {
                return;
            }

            if (await IsWatchAvailableAsync())
            {
                // Throttled: if the last successful sync was two minutes ago, this call does
                // nothing.
                await SynchronizeIfRequiredAsync();
            }
        }

        public override async Task OnLogoutAsync()
        {
            // Event handlers, the timer and watch content are touched only when login synced the
            // watch, even if the watch has become unreachable since.
            if (_synchronizationStarted)
            {
                _synchronizationStarted = false;
                // Remove all event handlers
                _deviceInfoProvider.ServerConnectionStateChanged -= OnServerConnectionStateChanged;
                _watchConnection.SyncRequested -= OnSyncRequested;

                // Stop sync timer
                _periodicSyncTimer.Stop();

                // Cancel running synchronisation
                StopRunningSynchronization();

                // Just to be sure the watch has no content related to the user
                await ClearWatchContentAsync();
            }
        }

        private async Task<bool> IsWatchAvailableAsync()
        {
            // Availability is queried only after activation is attempted; a failed activation is
            // logged and the availability check still runs.
            await ActivateSession();

            return await _watchConnection.IsWatchAvailableAsync();
        }

        private async Task ActivateSession()
        {
            if (_sessionActivated)
            {
                return;
            }

            await _activationLock.Lock();
            try
            {
                // Checked again under the lock because another caller may have finished activating
                // while this one waited.
                if (!_sessionActivated)
                {
                    await _watchConnection.Activate();
                    _sessionActivated = true;
                }
            }
            catch (Exception e)
            {
                Logger.Error("Failed to activate session.", e);
            }
            finally
            {
                _activationLock.Release();
            }
        }

        private void OnServerConnectionStateChanged(object sender, ServerConnectionStateChangedEventArgs eventArgs)
        {
            // Only a change from Unavailable to Available triggers a sync. The result is not
            // awaited because an event handler cannot await it.
            if (eventArgs.NewState == ServerConnectionState.Available && eventArgs.OldState == ServerConnectionState.Unavailable)
            {
                SynchronizeIfRequiredAsync().Forget();
            }
        }

        private async Task OnPeriodicSync()
        {
            await SynchronizeIfRequiredAsync();
        }

        private async Task SynchronizeIfRequiredAsync()
        {
            if (PeriodicSyncIntervalPassed())
            {
                await SynchronizeAsync();
            }
        }

        private async Task SynchronizeAsync(bool forceFullSync = false)
        {
            try
            {
                // Returning here leaves _lastSync unchanged, so the next trigger tries again.
                if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
                {
                    Logger.Info("Connection to server not available, skipping synchronization");
                    return;
                }

                // Each call creates its own source and stores it in the shared field that logout
                // cancels through.
                _cancellationTokenSource = new CancellationTokenSource();
                await _watchContentSynchronizer.SynchronizeAsync(forceFullSync, _cancellationTokenSource.Token);

                // Reached only on success; a cancellation or a failure leaves the previous time in
                // place.
                _lastSync = _dateTimeInfoProvider.Now;
            }
            catch (TaskCanceledException)
            {
                // Ignore cancellation
            }
            catch (Exception e)
            {
                Logger.Error("Synchronization failed", e);
            }
            finally
            {
                // Runs on the early return too, so the field is null whenever no synchronizer call
                // is running.
                _cancellationTokenSource = null;
            }
        }

        private bool PeriodicSyncIntervalPassed()
        {
            // With a last sync at 10:00:00, a check at 10:04:59 gives 4:59 and returns false; at
            // 10:05:00 the gap equals the interval and returns true.
            return !_lastSync.HasValue ||
                   _dateTimeInfoProvider.Now - _lastSync.Value >= TimeSpan.FromMilliseconds(PERIODIC_SYNC_INTERVAL);
        }

        private void StopRunningSynchronization()
        {
            try
            {
                // When no sync is running the field is null and this does nothing.
                _cancellationTokenSource?.Cancel();
            }
            catch (Exception e)
            {
                Logger.Error("Failed to stop synchronization", e);
            }
        }

        private async Task ClearWatchContentAsync()
        {
            try
            {
                // A send failure is logged rather than thrown, so logout still completes.
                await _watchConnection.SendWatchContentAsync(WatchContent.Empty);
            }
            catch (Exception e)
            {
                Logger.Error("Failed to clear watch content", e);
            }
        }

        private void OnSyncRequested(object sender, EventArgs e)
        {
            // A sync requested by the watch skips the throttle and asks the synchronizer for a
            // full sync.
            SynchronizeAsync(true).Forget();
        }
    }
}
