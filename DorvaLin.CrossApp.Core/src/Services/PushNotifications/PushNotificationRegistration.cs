/*
 * Holds the token from a push registration, along with an exception type for failed registrations
 * that can wrap the underlying cause.
 */
using System;

namespace DorvaLin.CrossApp.Core.Services.PushNotifications
{
    public class PushNotificationRegistration
    {
        public string Token { get; }

        public PushNotificationRegistration(string token)
        {
            Token = token;
        }
    }

    public class PushNotificationRegistrationFailedException : Exception
    {
        public PushNotificationRegistrationFailedException()
        {
        }

        /// <summary>
        /// The message is set to an empty string, so the details come from the inner exception.
        /// </summary>
        public PushNotificationRegistrationFailedException(Exception innerException)
            : base(string.Empty, innerException)
        {
        }
    }
}
