/*
 * Shows the last-login notification when the main app starts, through the last-login helper,
 * without waiting for it to finish.
 */
namespace DorvaLin.Core.DSL.ViewModel.Lifecycle.Handler
{
    using VelreRa.Extensions;

    public class NotificationCenterLifecycleHandler : LifecycleHandlerBase
    {
        private readonly ILastLoginHelper _lastLoginHelper;

        public NotificationCenterLifecycleHandler(ILastLoginHelper lastLoginHelper)
        {
            _lastLoginHelper = lastLoginHelper;
        }

        public override void OnAppMainStarted()
        {
            // Not awaited, so the main-start handler completes before the backend request for
            // last-login data has finished.
            _lastLoginHelper.ShowLastLogin().Forget();
        }
    }
}
