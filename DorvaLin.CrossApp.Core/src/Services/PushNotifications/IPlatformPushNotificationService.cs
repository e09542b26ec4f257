/*
 * Platform push layer that names its framework. It checks availability and enabled state, enables
 * with options, disables, subscribes, unsubscribes, reads the registration, and raises
 * RegistrationChanged with a nullable registration.
 */
using System;
using System.Threading.Tasks;

namespace DorvaLin.CrossApp.Core.Services.PushNotifications
{
    public interface IPlatformPushNotificationService
    {
        string Framework { get; }

        event EventHandler<PushNotificationRegistration?> RegistrationChanged;

        Task<bool> IsAvailableAsync();

        Task<bool> IsEnabledAsync();

        Task EnableAsync(PushNotificationOptions options);

        Task DisableAsync();

        Task SubscribeAsync();

        Task UnsubscribeAsync();

        Task<PushNotificationRegistration?> GetRegistrationAsync();
    }
}
