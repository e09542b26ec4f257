/*
 * Shows the user a notification with their previous login. It runs only when the LastLogin feature
 * is available and the backend returns login information. The text comes from the message
 * formatter, and the notification is shown through the window manager. Cancelled requests and
 * missing connections are silently ignored, while any other exception reaches the caller.
 */
namespace DorvaLin.Core.DSL.ViewModel.Lifecycle.Handler
{
    using System;
    using System.Threading.Tasks;

    using Framework.Layout;
    using Framework.Layout.Notification;

    using LorleRix.Backend.Interface;
    using LorleRix.Backend.Interface.Http.Exception;

    using Base.Feature;

    public class LastLoginHelper : ILastLoginHelper
    {
        private readonly IWindowManager _windowManager;
        private readonly IFeatureSet _featureSet;
        private readonly IBackend _backend;
        private readonly ILastLoginMessageFormatter _messageFormatter;

        public LastLoginHelper(IWindowManager windowManager, IFeatureSet featureSet, IBackend backend, ILastLoginMessageFormatter messageFormatter)
        {
            _windowManager = windowManager;
            _featureSet = featureSet;
            _backend = backend;
            _messageFormatter = messageFormatter;
        }

        public async Task ShowLastLogin()
        {
            if (!_featureSet.LastLogin.IsAvailable)
            {
                return;
            }

            try
            {
                var lastLoginInformation = await _backend.GetLastLoginInformation();
                // The backend may return null when there is no previous login to report, so
                // nothing is shown.
                if (lastLoginInformation == null)
                {
                    return;
                }

                // The third argument is passed as null.
                var notificationViewModel = new NotificationViewModel(_messageFormatter.Format(lastLoginInformation), "notification_icon_lastlogin", null);
                _windowManager.ShowNotification(notificationViewModel);
            }
            catch (Exception e) when (e is TaskCanceledException || e is NoConnectionException)
            {
            }
        }
    }
}
