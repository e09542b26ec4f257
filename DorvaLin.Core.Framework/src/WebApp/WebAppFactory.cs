/*
 * Builds the script-facing API for embedded web apps out of services injected once.
 * CreateSerializedApi passes those shared services, plus an input devices object from a factory
 * and settings scoped to the host's app id, into a WebAppApi. It then wraps that API in a
 * serialized layer. The factory keeps no state beyond its readonly dependencies, so calls do not
 * depend on one another or on their order.
 */
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.InApp.Settings;
using DorvaLin.Core.Framework.WebApp.Api;
using DorvaLin.Core.Framework.WebApp.Dialog;
using DorvaLin.Core.Framework.WebApp.InputDevices;
using DorvaLin.Core.Framework.WebApp.Navigation;
using DorvaLin.Core.Framework.WebApp.Settings;
using DorvaLin.Core.Framework.WebApp.Styling;
using LorleRix.Backend.Session;

namespace DorvaLin.Core.Framework.WebApp
{
    /// <summary>
    /// Builds the script-facing API of an embedded web app, one per form and host.
    /// </summary>
    public class WebAppFactory : IWebAppFactory, IWebAppApiFactory
    {
        /// <summary>
        /// These services are handed unchanged to every API this factory builds, and none is
        /// reassigned after construction.
        /// </summary>
        private readonly INavigationService _navigationService;
        private readonly IWindowManager _windowManager;
        private readonly IWebAppNavigationFactory _webAppNavigationFactory;
        /// <summary>
        /// Used only by the serialized wrapper.
        /// </summary>
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IBackendSession _backendSession;
        private readonly IWebAppDialogManager _webAppDialogManager;
        private readonly IWebAppStyleProvider _webAppStyleProvider;
        private readonly IInAppDefinitionRepository _inAppDefinitionRepository;
        /// <summary>
        /// Create is called once for each API built, not once for the factory.
        /// </summary>
        private readonly IWebAppInputDevicesFactory _webAppInputDevicesFactory;
        /// <summary>
        /// Never given to the API directly; each call wraps it in a WebAppSettings keyed by the
        /// host's InAppId.
        /// </summary>
        private readonly IInAppSettingsRepository _inAppSettingsRepository;

        /// <summary>
        /// Only stores the dependencies; none is checked for null here.
        /// </summary>
        public WebAppFactory(INavigationService navigationService, IWindowManager windowManager, IWebAppNavigationFactory webAppNavigationFactory,
            IMainThreadDispatcher mainThreadDispatcher, IBackendSession backendSession, IWebAppDialogManager webAppDialogManager,
            IWebAppStyleProvider webAppStyleProvider, IInAppDefinitionRepository inAppDefinitionRepository,
            IWebAppInputDevicesFactory webAppInputDevicesFactory, IInAppSettingsRepository inAppSettingsRepository)
        {
            _navigationService = navigationService;
            _windowManager = windowManager;
            _webAppNavigationFactory = webAppNavigationFactory;
            _mainThreadDispatcher = mainThreadDispatcher;
            _backendSession = backendSession;
            _webAppDialogManager = webAppDialogManager;
            _webAppStyleProvider = webAppStyleProvider;
            _inAppDefinitionRepository = inAppDefinitionRepository;
            _webAppInputDevicesFactory = webAppInputDevicesFactory;
            _inAppSettingsRepository = inAppSettingsRepository;
        }

        /// <summary>
        /// Arguments are evaluated left to right, so a null host throws when InAppId is read, after
        /// the input devices factory has already been called.
        /// </summary>
        public IWebAppSerializedApi CreateSerializedApi(IFormViewModel sourceForm, IWebAppHost webAppHost)
        {
            // Each call creates a fresh API bound to the given source form and host; nothing is
            // shared between web apps. The settings are those of the web app's own app.
            var webAppApi = new WebAppApi(_navigationService, _windowManager, _webAppNavigationFactory, _backendSession, _webAppDialogManager,
                _webAppStyleProvider, _inAppDefinitionRepository, _webAppInputDevicesFactory.Create(),
                new WebAppSettings(_inAppSettingsRepository, webAppHost.InAppId), sourceForm, webAppHost);
            // The serialized wrapper gets the main thread dispatcher, which the inner API does not
            // receive.
            return new WebAppSerializedApi(_mainThreadDispatcher, webAppApi, webAppHost);
        }
    }
}
