/*
 * Ties push notifications to the app lifecycle. When the app's main part starts and the push
 * service is available, it subscribes and then starts listening for server connection changes. On
 * logout it stops listening and unsubscribes. Each time the app returns to the foreground it
 * refreshes the enabled state, and each reconnection to the server starts a registration check.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.CrossApp.Core.Services.PushNotifications;

// ReSharper disable once CheckNamespace
namespace DorvaLin.CrossApp.Core.Lifecycle.Handler
{
    public class PushNotificationLifecycleHandler : LifecycleHandlerBase
    {
        private readonly IPushNotificationService _pushNotificationService;
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        public PushNotificationLifecycleHandler(
            IPushNotificationService pushNotificationService,
            IDeviceInfoProvider deviceInfoProvider)
        {
            _pushNotificationService = pushNotificationService;
            _deviceInfoProvider = deviceInfoProvider;
        }

        /// <summary>
        /// This only refreshes the enabled state and never subscribes, so subscribing depends on
        /// the start step having run first.
        /// </summary>
        public override async Task OnAppMainGetIntoForegroundAsync()
        {
            if (await _pushNotificationService.IsAvailableAsync())
            {
                _pushNotificationService.UpdateEnabledState();
            }
        }

        public override async Task OnAppMainStartedAsync()
        {
            if (await _pushNotificationService.IsAvailableAsync())
            {
                await _pushNotificationService.SubscribeAsync();
                // The handler is attached only after the subscribe call completes. A second start
                // without a logout in between would attach it twice, doubling the checks.
                _deviceInfoProvider.ServerConnectionStateChanged += OnServerConnectionStateChanged;
            }
        }

        public override async Task OnLogoutAsync()
        {
            if (await _pushNotificationService.IsAvailableAsync())
            {
                // Detaching before the await means a Connected event arriving while unsubscribing
                // no longer starts a registration check.
                _deviceInfoProvider.ServerConnectionStateChanged -= OnServerConnectionStateChanged;
                await _pushNotificationService.UnsubscribeAsync();
            }
        }

        private void OnServerConnectionStateChanged(
            object sender,
            ServerConnectionStateChangedEventArgs eventArgs)
        {
            // Other states, such as a disconnect, are ignored.
            if (eventArgs.NewState == ServerConnectionState.Connected)
            {
                // Forget lets this synchronous event handler start the async check without
                // awaiting it.
                _pushNotificationService.CheckRegistrationAsync().Forget();
            }
        }
    }
}
