/*
 * Notifies the phone call service each time the main app returns to the foreground, using the
 * synchronous foreground callback.
 */
#region

using DorvaLin.Core.DSL.ViewModel.Service.PhoneCall;

#endregion

namespace DorvaLin.CrossApp.Core.Lifecycle.Handler
{
    public class PhoneCallLifeCycleHandler : LifecycleHandlerBase
    {
        public PhoneCallLifeCycleHandler(IPhoneCallService phoneCallService)
        {
            _phoneCallService = phoneCallService;
        }

        public override void OnAppMainGetIntoForeground()
        {
            _phoneCallService.AppReturnedToForeground();
        }

        private readonly IPhoneCallService _phoneCallService;
    }
}
