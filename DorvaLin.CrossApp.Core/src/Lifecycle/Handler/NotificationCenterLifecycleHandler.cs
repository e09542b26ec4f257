/*
 * When the main app starts, triggers the last-login notification through ILastLoginHelper without
 * waiting for it to finish.
 */
#region

using System.Diagnostics.CodeAnalysis;
using VelreRa.Extensions;

#endregion

namespace DorvaLin.CrossApp.Core.Lifecycle.Handler
{
    /// <summary>
    /// Needed for basic functionality of NotificationCenter.
    /// </summary>
    public class NotificationCenterLifecycleHandler : LifecycleHandlerBase
    {
        public NotificationCenterLifecycleHandler(ILastLoginHelper lastLoginHelper)
        {
            _lastLoginHelper = lastLoginHelper;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2008", Justification = "Forget is an extension method")]
        public override void OnAppMainStarted()
        {
            // ShowLastLogin is not awaited, so OnAppMainStarted returns before the backend lookup
            // and the notification complete.
            _lastLoginHelper.ShowLastLogin().Forget();
        }

        private readonly ILastLoginHelper _lastLoginHelper;
    }
}
