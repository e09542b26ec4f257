using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.WebApp.Api;
using DorvaLin.Core.Framework.WebApp.Navigation;
using DorvaLin.Core.Base.Setting;
using LorleRix.Backend.Interface;
using LorleRix.Backend.Interface.Http;

namespace DorvaLin.Core.Framework.WebApp
{
    /// <summary>
    /// Builds the script-facing API of an embedded web app, one per form and frame.
    /// </summary>
    public class WebAppFactory : IWebAppFactory
    {
        private readonly INavigationService _navigationService;
        private readonly IWindowManager _windowManager;
        private readonly IWebAppNavigationFactory _webAppNavigationFactory;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IHttpExecutorFactory _httpExecutorFactory;
        private readonly ISession _session;
        private readonly IApplicationStates _applicationStates;

        public WebAppFactory(INavigationService navigationService, IWindowManager windowManager, IWebAppNavigationFactory webAppNavigationFactory,
            IMainThreadDispatcher mainThreadDispatcher, IHttpExecutorFactory httpExecutorFactory, ISession session,
            IApplicationStates applicationStates)
        {
            _navigationService = navigationService;
            _windowManager = windowManager;
            _webAppNavigationFactory = webAppNavigationFactory;
            _mainThreadDispatcher = mainThreadDispatcher;
            _httpExecutorFactory = httpExecutorFactory;
            _session = session;
            _applicationStates = applicationStates;
        }

        public IWebAppSerializedApi CreateSerializedApi(IFormViewModel sourceForm, IWebAppFrame webAppFrame)
        {
            // Each call creates a fresh API bound to the given source form and frame; nothing is
            // shared between web apps.
            var webAppApi = new WebAppApi(_navigationService, _windowManager, _webAppNavigationFactory, _httpExecutorFactory, _session, _applicationStates, sourceForm, webAppFrame);
            // The serialized wrapper gets the main thread dispatcher, which the inner API does not
            // receive.
            return new WebAppSerializedApi(_mainThreadDispatcher, webAppApi, webAppFrame);
        }
    }
}
