using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [HandlerForCommand("dorvalin.internal.OfflineIndicator")]
    public class OfflineIndicatorCommandHandler : CommandHandler
    {
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IWindowManager _windowManager;
        private bool _noConnectionAvailable;

        public OfflineIndicatorCommandHandler(
            IDeviceInfoProvider deviceInfoProvider,
            IMainThreadDispatcher mainThreadDispatcher,
            IWindowManager windowManager)
        {
            _deviceInfoProvider = deviceInfoProvider;
            _mainThreadDispatcher = mainThreadDispatcher;
            _windowManager = windowManager;

            // Seeded from the current state so the indicator is correct before the first change
            // event arrives.
            _noConnectionAvailable = !deviceInfoProvider.ConnectionToTheServerAvailable;

            _deviceInfoProvider.ServerConnectionStateChanged += OnServerConnectionStateChanged;
        }

        private void OnServerConnectionStateChanged(object sender, ServerConnectionStateChangedEventArgs eventArgs)
        {
            // Only the Offline state counts as no connection; any other new state hides the
            // indicator.
            _noConnectionAvailable = eventArgs.NewState == ServerConnectionState.Offline;

            // The event may come from any thread, so the executability refresh is marshalled to
            // the main thread.
            _mainThreadDispatcher.Invoke(OnCanExecuteChanged);
        }

        protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            return _noConnectionAvailable;
        }

        protected override async Task ExecuteAsync(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            ShowNotification();

            // The hint is always shown, but the tab is reloaded only when the device itself has
            // network, since without it a reload cannot reach the server.
            if (_deviceInfoProvider.NetworkConnectionAvailable)
            {
                await _windowManager.Window.ReloadCurrentTab();
            }
        }

        private void ShowNotification()
        {
            var notification = new NotificationViewModel(
                Strings.NotificationForOfflineIndicatorRefresh,
                "notification_icon_hint");

            _windowManager.ShowNotification(notification);
        }

        public override void Unload()
        {
            // Detaches from the provider's event so it no longer holds this handler after
            // unloading.
            _deviceInfoProvider.ServerConnectionStateChanged -= OnServerConnectionStateChanged;
            base.Unload();
        }
    }
}
