/*
 * Builds one HTTP session controller per app session. It combines fourteen services captured once
 * at construction with the parameters and session object given to each call. The constructor
 * stores the services in readonly fields, and Create hands those same instances to every new
 * AppHttpSessionController, so all controllers from one factory share them. The factory keeps no
 * other state, so Create can be called any number of times once construction is done.
 */
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.CrossApp.Core.Configuration;
using DorvaLin.CrossApp.Core.Pages.Controls;
using DorvaLin.CrossApp.Core.Session.Authentication;
using DorvaLin.CrossApp.Core.Session.Security.Configurator;
using LorleRix.Backend;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Server.Feature;

namespace DorvaLin.CrossApp.Core.Session
{
    /// <summary>
    /// Having no access modifier, the class is internal, so code outside this assembly reaches it
    /// only through IAppHttpSessionControllerFactory.
    /// </summary>
    class AppHttpSessionControllerFactory : IAppHttpSessionControllerFactory
    {
        /// <summary>
        /// No argument is checked for null here, so a null service is not caught at this point and
        /// is passed on to every controller created later.
        /// </summary>
        public AppHttpSessionControllerFactory(ISessionAuthenticatorFactory sessionAuthenticatorFactory,
            IAppSessionParameterStorage appSessionParameterStorage, IDeviceInfoProvider deviceInfoProvider, IWindowManager windowManager,
            IOnlineBackend onlineBackend, IHttpSessionFactory httpSessionFactory, IRestSessionFactory restSessionFactory, ICrossAppControlFactory crossAppControlFactory,
            ICrossControlFactory crossControlFactory, ISessionSecurityConfigurator sessionSecurityConfigurator, IServerFeatureSet serverFeatureSet, IApplicationStates applicationStates, IAppSpecificStrings appSpecificStrings, IOAuthConfiguration oAuthConfiguration)
        {
            _sessionAuthenticatorFactory = sessionAuthenticatorFactory;
            _appSessionParameterStorage = appSessionParameterStorage;
            _windowManager = windowManager;
            _onlineBackend = onlineBackend;
            _httpSessionFactory = httpSessionFactory;
            _restSessionFactory = restSessionFactory;
            _crossAppControlFactory = crossAppControlFactory;
            _crossControlFactory = crossControlFactory;
            _sessionSecurityConfigurator = sessionSecurityConfigurator;
            _serverFeatureSet = serverFeatureSet;
            _applicationStates = applicationStates;
            _appSpecificStrings = appSpecificStrings;
            _oAuthConfiguration = oAuthConfiguration;
            _deviceInfoProvider = deviceInfoProvider;
        }

        public IAppHttpSessionController Create(AppSessionParameters parameters, IInternalAppSession appSession)
        {
            // Arguments are positional. The device info provider goes third, and parameters and
            // appSession sit between the security configurator and the feature set. Any change to
            // the controller constructor's parameter order must be mirrored here. Only parameters
            // and appSession differ between calls; each call still returns a new controller.
            return new AppHttpSessionController(_sessionAuthenticatorFactory, _appSessionParameterStorage, _deviceInfoProvider,
                _windowManager, _onlineBackend, _httpSessionFactory, _restSessionFactory, _crossAppControlFactory, _crossControlFactory, _sessionSecurityConfigurator, parameters, appSession, _serverFeatureSet, _applicationStates, _appSpecificStrings, _oAuthConfiguration);
        }

        /// <summary>
        /// Readonly and assigned only in the constructor, so the shared services cannot be swapped
        /// for controllers created later.
        /// </summary>
        private readonly ISessionAuthenticatorFactory _sessionAuthenticatorFactory;
        private readonly IAppSessionParameterStorage _appSessionParameterStorage;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IWindowManager _windowManager;
        private readonly IOnlineBackend _onlineBackend;
        private readonly IHttpSessionFactory _httpSessionFactory;
        private readonly IRestSessionFactory _restSessionFactory;
        private readonly ICrossAppControlFactory _crossAppControlFactory;
        private readonly ICrossControlFactory _crossControlFactory;
        private readonly ISessionSecurityConfigurator _sessionSecurityConfigurator;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IApplicationStates _applicationStates;
        private readonly IAppSpecificStrings _appSpecificStrings;
        private readonly IOAuthConfiguration _oAuthConfiguration;
    }
}
