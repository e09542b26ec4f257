/*
 * App-level push contract that mirrors the platform one without the framework name and
 * registration access, and adds a synchronous UpdateEnabledState, an EnabledStateChanged event and
 * CheckRegistrationAsync.
 */
using System;
using System.Threading.Tasks;

namespace DorvaLin.CrossApp.Core.Services.PushNotifications
{
    public interface IPushNotificationService
    {
        event EventHandler EnabledStateChanged;

        Task<bool> IsAvailableAsync();

        void UpdateEnabledState();

        Task<bool> IsEnabledAsync();

        Task EnableAsync(PushNotificationOptions options);

        Task DisableAsync();

        Task SubscribeAsync();

        Task UnsubscribeAsync();

        Task CheckRegistrationAsync();
    }
}
