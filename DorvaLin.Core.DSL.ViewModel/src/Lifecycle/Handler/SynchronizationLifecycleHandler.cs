/*
 * Drives background synchronization across the app's lifecycle. Login subscribes to network type
 * changes and starts auto synchronization, which queues a full sync when thirty minutes have
 * passed since the last recorded sync and then starts a timer that repeats the attempt. Returning
 * to the foreground runs the same check. A full attempt is skipped when offline mode is turned
 * off, which also stops the timer, or when the network is missing or too weak; in that case a flag
 * makes the next reconnect request a full sync instead of a delta sync. Logout and Dispose stop
 * the timer and remove the network handler.
 */
using System;
using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Util;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Storage.OpenSync;
using DorvaLin.Core.Storage.Common.Sync;

namespace DorvaLin.Core.DSL.ViewModel.Lifecycle.Handler
{
    public class SynchronizationLifecycleHandler : LifecycleHandlerBase, IDisposable
    {
        private static readonly ILogger Logger = LogManager.Get<SynchronizationLifecycleHandler>();

        /// <summary>
        /// Thirty minutes in milliseconds (1,800,000), used both as the timer period and as the
        /// minimum age of the last sync before activation triggers a full sync.
        /// </summary>
        private const int TIMER_INTERVAL = 1000 * 60 * 30;

        private readonly ISynchronizationManager _synchronizationManager;
        private readonly IApplicationStates _applicationStates;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IAsyncTimer _timer;
        private readonly IDateTimeInfoProvider _dateTimeProvider;
        private readonly ISettings _settings;
        private readonly IDialogManager _dialogManager;

        /// <summary>
        /// Set when a full attempt was skipped for lack of a suitable network. It is cleared only
        /// after a reconnect sync has been queued without throwing, so a failed reconnect sync
        /// keeps asking for a full sync.
        /// </summary>
        private bool _fullSyncOnNetworkChange;

        private bool OfflineDisabled => !_settings.OfflineEnabled.Value;

        public SynchronizationLifecycleHandler(ISynchronizationManager synchronizationManager,
                                               IApplicationStates applicationStates,
                                               IDeviceInfoProvider deviceInfoProvider,
                                               IDateTimeInfoProvider dateTimeProvider,
                                               ITimerFactory timerFactory,
                                               ISettings settings,
                                               IDialogManager dialogManager)
        {
            _synchronizationManager = synchronizationManager;
            _applicationStates = applicationStates;
            _deviceInfoProvider = deviceInfoProvider;
            _dateTimeProvider = dateTimeProvider;
            _settings = settings;
            _dialogManager = dialogManager;

            _timer = timerFactory.CreateAsyncTimer(TIMER_INTERVAL, true);
            _timer.TimerAction += OnTimeIntervalPassed;
        }

        private async System.Threading.Tasks.Task OnTimeIntervalPassed()
        {
            Logger.Info("sync triggered by timeout");
            await AttemptFullSynchronization();
        }

        private async void OnNetworkTypeChanged(object sender, NetworkConnectionTypeChangedEventArgs connectionChangedEvent)
        {
            // Reacts only to a reconnect, and does nothing while offline mode is off.
            if (!HasConnectionAgain(connectionChangedEvent) || OfflineDisabled)
            {
                return;
            }
            Logger.Info("sync triggered by network change");

            try
            {
                await _synchronizationManager.QueueSync(CalculateSyncConfig(connectionChangedEvent));
                _fullSyncOnNetworkChange = false;
            }
            catch (SyncIdNotFoundException)
            {
                // A missing sync id is reported to the user; any other failure is only logged.
                await _dialogManager.ShowDialogAsync(Strings.ErrorTitle, Strings.NotificationOfflineDisabledByInvalidLocalData);
            }
            catch (Exception exception)
            {
                Logger.Error("sync failed", exception);
            }
        }

        private SyncConfig CalculateSyncConfig(NetworkConnectionTypeChangedEventArgs connectionChangedEvent)
        {
            var syncType = _fullSyncOnNetworkChange ? LorleRix.DomainEntity.Synchronization.SyncType.Full : LorleRix.DomainEntity.Synchronization.SyncType.Delta;
            // On a mobile connection with mobile sync turned off, a pending full sync is reduced
            // to a delta sync: flag true, new type Wwan and mobile sync off give Delta.
            if (connectionChangedEvent.NewType == NetworkConnectionType.Wwan && !_settings.MobileSyncEnabled.Value)
            {
                syncType = LorleRix.DomainEntity.Synchronization.SyncType.Delta;
            }

            return new SyncConfig(syncType, SyncScope.Full, LorleRix.DomainEntity.Synchronization.SyncTrigger.Background);
        }

        private static bool HasConnectionAgain(NetworkConnectionTypeChangedEventArgs connectionChangedEvent)
        {
            // Only a change from no connection to some connection counts; a switch such as Wlan to
            // Wwan does not.
            return connectionChangedEvent.OldType == NetworkConnectionType.None && connectionChangedEvent.NewType != NetworkConnectionType.None;
        }

        public override async void OnLogin()
        {
            RegisterToNetworkTypeChange();
            await StartAutoSynchronization();
        }

        internal void RegisterToNetworkTypeChange()
        {
            _deviceInfoProvider.NetworkConnectionTypeChanged += OnNetworkTypeChanged;
        }

        public override async System.Threading.Tasks.Task OnAppMainGetIntoForegroundAsync()
        {
            await StartAutoSynchronization();
        }

        public override void OnLogout()
        {
            _timer.Stop();
            _deviceInfoProvider.NetworkConnectionTypeChanged -= OnNetworkTypeChanged;

            // Cancellation is started but not awaited, so logout returns without waiting for a
            // running sync to stop.
            _synchronizationManager.CancelSynchronization().Forget();
        }

        private async System.Threading.Tasks.Task StartAutoSynchronization()
        {
            if (IntervalPassed())
            {
                Logger.Info("sync triggered by app activation");
                await AttemptFullSynchronization();
            }

            // The timer starts after any activation sync has finished, whether or not one ran.
            _timer.Start();
        }

        private async System.Threading.Tasks.Task AttemptFullSynchronization()
        {
            if (OfflineDisabled)
            {
                // Stopping the timer ends periodic attempts until the next login or foreground
                // start restarts it.
                _timer.Stop();
                Logger.Info("Offline is not longer active.");
                return;
            }

            if (!NetworkConnectionAvailable || !ConnectedWithSuffucialNetworkConnectionType)
            {
                // The full sync is deferred to the next reconnect instead of being queued now.
                _fullSyncOnNetworkChange = true;
                return;
            }

            try
            {
                await _synchronizationManager.QueueSync(new SyncConfig(LorleRix.DomainEntity.Synchronization.SyncType.Full, SyncScope.Full, LorleRix.DomainEntity.Synchronization.SyncTrigger.Background));
            }
            catch (Exception exception)
            {
                Logger.Error("sync failed", exception);
            }
        }

        private bool NetworkConnectionAvailable => _deviceInfoProvider.NetworkConnectionAvailable;

        private bool ConnectedWithSuffucialNetworkConnectionType
        {
            get
            {
                if (_settings.MobileSyncEnabled.Value)
                {
                    // With mobile sync enabled, a mobile connection is enough; otherwise at least
                    // a WLAN connection is required.
                    return _deviceInfoProvider.IsNetworkConnectionAtLeast(NetworkConnectionType.Wwan);
                }
                else
                {
                    return _deviceInfoProvider.IsNetworkConnectionAtLeast(NetworkConnectionType.Wlan);
                }
            }
        }

        private bool IntervalPassed()
        {
            // The stored value is read as DateTime ticks. For example, a last sync 40 minutes ago
            // gives 2,400,000 ms, which is at least 1,800,000, so a sync is due.
            var lastSyncedTimestamp = new DateTime(_applicationStates.LastSyncedTimestamp.Value);
            return (_dateTimeProvider.Now - lastSyncedTimestamp).TotalMilliseconds >= TIMER_INTERVAL;
        }

        /// <summary>
        /// Unlike OnLogout, this also detaches the timer action, and it does not cancel a running
        /// sync.
        /// </summary>
        public void Dispose()
        {
            _timer.Stop();
            _timer.TimerAction -= OnTimeIntervalPassed;
            _deviceInfoProvider.NetworkConnectionTypeChanged -= OnNetworkTypeChanged;
        }
    }
}
