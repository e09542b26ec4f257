/*
 * Push service for platforms without push support. It reports push as unavailable and disabled,
 * drops handlers for RegistrationChanged, and throws NotSupportedException from every operation
 * that would change or query registration.
 */
using System;
using System.Threading.Tasks;

namespace DorvaLin.CrossApp.Core.Services.PushNotifications
{
    public class NullPlatformPushNotificationService : IPlatformPushNotificationService
    {
        public string Framework
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The empty accessors store no handlers, so this event never fires.
        /// </summary>
        public event EventHandler<PushNotificationRegistration> RegistrationChanged
        {
            add { }
            remove { }
        }

        public Task<bool> IsAvailableAsync() => Task.FromResult(false);

        public Task<bool> IsEnabledAsync() => Task.FromResult(false);

        /// <summary>
        /// These methods are not async, so the exception is thrown directly at the call rather than
        /// returned as a faulted task.
        /// </summary>
        public Task EnableAsync(PushNotificationOptions options)
        {
            throw new NotSupportedException();
        }

        public Task DisableAsync()
        {
            throw new NotSupportedException();
        }

        public Task SubscribeAsync()
        {
            throw new NotSupportedException();
        }

        public Task UnsubscribeAsync()
        {
            throw new NotSupportedException();
        }

        public Task<PushNotificationRegistration> GetRegistrationAsync()
        {
            throw new NotSupportedException();
        }
    }
}
