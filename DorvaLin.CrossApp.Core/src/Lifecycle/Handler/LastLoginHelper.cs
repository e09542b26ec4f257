#region

using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Notification;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;

#endregion

namespace DorvaLin.CrossApp.Core.Lifecycle.Handler
{
    public class LastLoginHelper : ILastLoginHelper
    {
        public LastLoginHelper(IWindowManager windowManager, IFeatureSet featureSet, IBackend backend, ILastLoginMessageFormatter messageFormatter)
        {
            _windowManager = windowManager;
            _featureSet = featureSet;
            _backend = backend;
            _messageFormatter = messageFormatter;
        }

        /// <summary>
        /// Shows the previous login as a notification when the feature is available; a null result
        /// shows nothing.
        /// </summary>
        public async Task ShowLastLogin()
        {
            if (!_featureSet.LastLogin.IsAvailable) return;

            //Don't let this method blow up if
            //it can't get the last login info
            //(e.g. no connection, timeout, etc)
            try
            {
                //Get last session info
                var lastLoginInfo = await _backend.GetLastLoginInformation();

                if (lastLoginInfo == null) return;

                var model = new NotificationViewModel(_messageFormatter.Format(lastLoginInfo), "notification_icon_lastlogin", null);

                //Show notification
                _windowManager.ShowNotification(model);
            }

            // ReSharper disable once CatchAllClause
            catch (Exception ex) when (ex is TaskCanceledException || ex is NoConnectionException)
            {
                //Swallow, logging well be done within our logging within the Backend Layer, so we don't need to do something here
            }
        }

        private readonly IWindowManager _windowManager;
        private readonly IFeatureSet _featureSet;
        private readonly IBackend _backend;
        private readonly ILastLoginMessageFormatter _messageFormatter;
    }
}
