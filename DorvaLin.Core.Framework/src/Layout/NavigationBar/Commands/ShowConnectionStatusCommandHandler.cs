/*
 * Drives a navigation bar button that shows connection and sync status. Server connection events
 * and sync state events both recompute one indicator (Offline, Synchronizing or None). On the main
 * thread it then refreshes the icon name and raises CanExecuteChanged, so the button's icon and
 * enabled state follow. Tapping while Synchronizing opens a dialog, and tapping while Offline
 * shows a notification and reloads the current tab when a network connection exists. The
 * constructor subscribes to both event sources and Unload removes those subscriptions.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Storage.Common.Sync;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Framework.Layout.NavigationBar.Commands
{
    class ShowConnectionStatusCommandHandler : NavigationBarCommandHandlerBase
    {
        /// <summary>
        /// Offline takes precedence over Synchronizing. None means the button has no icon and
        /// cannot execute.
        /// </summary>
        private enum ConnectionStatusIndicator
        {
            None,
            Offline,
            Synchronizing,
        }

        private readonly IDeviceInfoProvider _deviceInfoProvider;

        private readonly ISynchronizationManager _synchronizationManager;

        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        private readonly IDialogManager _dialogManager;

        private readonly IManageableWindow _window;

        private ConnectionStatusIndicator _indicator;

        /// <summary>
        /// Set only from sync events and then kept, so a later connection change can still report
        /// Synchronizing for a sync that started earlier.
        /// </summary>
        private bool _syncRunning;

        private string _iconName = string.Empty;

        public ShowConnectionStatusCommandHandler(IDeviceInfoProvider deviceInfoProvider, ISynchronizationManager synchronizationManager, IMainThreadDispatcher mainThreadDispatcher, IDialogManager dialogManager, IManageableWindow window)
        {
            _deviceInfoProvider = deviceInfoProvider;
            _synchronizationManager = synchronizationManager;
            _mainThreadDispatcher = mainThreadDispatcher;
            _dialogManager = dialogManager;
            _window = window;

            _deviceInfoProvider.ServerConnectionStateChanged += OnServerConnectionStateChanged;
            _synchronizationManager.SyncStateChanged += OnSyncStateChanged;

            // Computes the starting state from the current server availability, with no sync
            // assumed to be running.
            UpdateIndicator();
        }

        public override Command.CommandCanExecuteState CanExecute()
        {
            switch (_indicator)
            {
                case ConnectionStatusIndicator.Offline:
                case ConnectionStatusIndicator.Synchronizing:
                    return Command.CommandCanExecuteState.Executable;
                default:
                    return Command.CommandCanExecuteState.NotExecutable;
            }
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            switch (_indicator)
            {
                case ConnectionStatusIndicator.Synchronizing:
                    DisplaySyncProgress();
                    break;
                case ConnectionStatusIndicator.Offline:
                    await TryReloadAsync();
                    break;
            }

            // Success is returned in every indicator state, including None and an offline tap
            // where no reload took place.
            return CommandResult.Success;
        }

        private async Task TryReloadAsync()
        {
            var notification = new NotificationViewModel(Strings.NotificationForOfflineIndicatorRefresh, "notification_icon_hint");
            _window.ShowNotification(notification);

            // The notification is shown before this check, so a tap without network still gives
            // feedback; only the reload depends on the network.
            if (!_deviceInfoProvider.NetworkConnectionAvailable)
            {
                return;
            }

            await _window.ReloadCurrentTabAsync();
        }

        private void DisplaySyncProgress()
        {
            _dialogManager.ShowDialog(Strings.SyncRunningDialogCaption, Strings.SyncRunningDialogText);
        }

        private void OnServerConnectionStateChanged(object sender, ServerConnectionStateChangedEventArgs eventArgs)
        {
            // The event's new state is used rather than querying the provider again, so the
            // indicator matches this event.
            UpdateIndicator(eventArgs.NewState == ServerConnectionState.Online);
        }

        private void OnSyncStateChanged(object sender, SyncExecutionStateChangedEventArgs eventArgs)
        {
            // Only background (scheduled) or manual syncs show the indicator; syncs with other
            // triggers stay hidden.
            _syncRunning = eventArgs.NewState == SyncExecutionState.Running
                           && (eventArgs.Config.Trigger.HasFlag(SyncTrigger.Background)
                               || eventArgs.Config.Trigger.HasFlag(SyncTrigger.Manual));
            // Connection is read from the provider here because the sync event does not carry it.
            UpdateIndicator();
        }

        private void UpdateIndicator()
        {
            UpdateIndicator(_deviceInfoProvider.ConnectionToTheServerAvailable);
        }
        private void UpdateIndicator(bool connected)
        {
            // Example: disconnected while a manual sync runs gives Offline; connected with that
            // sync gives Synchronizing; connected with no counted sync gives None.
            if (!connected)
            {
                _indicator = ConnectionStatusIndicator.Offline;
            }
            else if (_syncRunning)
            {
                _indicator = ConnectionStatusIndicator.Synchronizing;
            }
            else
            {
                _indicator = ConnectionStatusIndicator.None;
            }

            // The indicator is set on the calling thread. The icon update and CanExecuteChanged,
            // which drive UI bindings, go through the main thread dispatcher.
            _mainThreadDispatcher.Invoke(() =>
            {
                UpdateContent();
                OnCanExecuteChanged();
            });
        }

        private void UpdateContent()
        {
            switch (_indicator)
            {
                case ConnectionStatusIndicator.Offline:
                    _iconName = "navbar_offline_indicator";
                    break;
                case ConnectionStatusIndicator.Synchronizing:
                    _iconName = "navbar_sync";
                    break;
                default:
                    // None clears the icon name, and OnIconChanged is still raised in every case.
                    _iconName = string.Empty;
                    break;
            }

            OnIconChanged();
        }

        public override string IconName => _iconName;

        public override void Unload()
        {
            _deviceInfoProvider.ServerConnectionStateChanged -= OnServerConnectionStateChanged;
            _synchronizationManager.SyncStateChanged -= OnSyncStateChanged;

            base.Unload();
        }
    }
}
