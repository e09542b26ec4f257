/*
 * Forwards the lifecycle to the MDM app config service. The main-app start triggers the service's
 * OnLogin, and logout triggers its OnLogout.
 */
namespace DorvaLin.Core.DSL.ViewModel.Lifecycle.Handler
{
    using Service.MdmAppConfig;

    public class MdmAppConfigLifecycleHandler : LifecycleHandlerBase
    {
        private readonly IMdmAppConfigService _mdmAppConfigService;

        public MdmAppConfigLifecycleHandler(IMdmAppConfigService mdmAppConfigService)
        {
            _mdmAppConfigService = mdmAppConfigService;
        }

        /// <summary>
        /// The service's login hook is tied to the main app starting, not to the OnLogin lifecycle
        /// event.
        /// </summary>
        public override void OnAppMainStarted()
        {
            _mdmAppConfigService.OnLogin();
        }

        public override void OnLogout()
        {
            _mdmAppConfigService.OnLogout();
        }
    }
}
