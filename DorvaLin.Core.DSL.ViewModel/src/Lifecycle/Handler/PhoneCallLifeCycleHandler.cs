/*
 * Tells the phone call service that the app is back in the foreground whenever the main app
 * returns to the foreground.
 */
namespace DorvaLin.Core.DSL.ViewModel.Lifecycle.Handler
{
    using Service.PhoneCall;

    public class PhoneCallLifeCycleHandler : LifecycleHandlerBase
    {
        private readonly IPhoneCallService _phoneCallService;

        public PhoneCallLifeCycleHandler(IPhoneCallService phoneCallService)
        {
            _phoneCallService = phoneCallService;
        }

        public override void OnAppMainGetIntoForeground()
        {
            _phoneCallService.AppReturnedToForeground();
        }
    }
}
