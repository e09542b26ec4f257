/*
 * Connects a page hosted in the app to native services. Most calls are forwarded: navigation and
 * search go to the navigation service, built from the source form the web app sits in; dialogs go
 * to the dialog manager; design tokens and fonts come from the style provider. The host object
 * supplies capabilities, context, state and the app id, and receives URL changes, resize requests
 * and reloads. REST calls are gated by the host's Rest capability and sent through the backend
 * session's HTTP session.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Tokens;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.WebApp.Context;
using DorvaLin.Core.Framework.WebApp.Dialog;
using DorvaLin.Core.Framework.WebApp.InputDevices;
using DorvaLin.Core.Framework.WebApp.Navigation;
using DorvaLin.Core.Framework.WebApp.Rest;
using DorvaLin.Core.Framework.WebApp.Search;
using DorvaLin.Core.Framework.WebApp.Settings;
using DorvaLin.Core.Framework.WebApp.State;
using DorvaLin.Core.Framework.WebApp.Styling;
using DorvaLin.Core.Framework.Widget;
using LorleRix.Backend.Http.Exceptions;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Session;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.WebApp.Api
{
    /// <summary>
    /// The native side of one hosted web app: what its page reaches through the serialized API, answered from the
    /// host, the form the web app is shown in and the app's services.
    /// </summary>
    internal class WebAppApi : IWebAppApi
    {
        private readonly INavigationService _navigationService;
        private readonly IWindowManager _windowManager;
        private readonly IWebAppNavigationFactory _webAppNavigationFactory;
        private readonly IBackendSession _backendSession;
        private readonly IWebAppDialogManager _webAppDialogManager;
        private readonly IWebAppStyleProvider _webAppStyleProvider;
        private readonly IInAppDefinitionRepository _inAppDefinitionRepository;
        /// <summary>
        /// The form the web app is shown in; navigation and search requests are built with it as
        /// their origin.
        /// </summary>
        private readonly IFormViewModel _sourceForm;
        private readonly IWebAppHost _webAppHost;

        public WebAppApi(INavigationService navigationService, IWindowManager windowManager, IWebAppNavigationFactory webAppNavigationFactory,
            IBackendSession backendSession, IWebAppDialogManager webAppDialogManager, IWebAppStyleProvider webAppStyleProvider,
            IInAppDefinitionRepository inAppDefinitionRepository, IWebAppInputDevices inputDevices, IWebAppSettings settings,
            IFormViewModel sourceForm, IWebAppHost webAppHost)
        {
            _navigationService = navigationService;
            _windowManager = windowManager;
            _webAppNavigationFactory = webAppNavigationFactory;
            _backendSession = backendSession;
            _webAppDialogManager = webAppDialogManager;
            _webAppStyleProvider = webAppStyleProvider;
            _inAppDefinitionRepository = inAppDefinitionRepository;
            InputDevices = inputDevices;
            Settings = settings;
            _sourceForm = sourceForm;
            _webAppHost = webAppHost;
        }

        /// <summary>
        /// Every asked capability must be one the host grants.
        /// </summary>
        public bool HasCapabilites(WebAppCapabilities capabilites) => (_webAppHost.Capabilities & capabilites) == capabilites;

        public IWebAppContext Context => _webAppHost.Context;

        public Task<WebAppDialogResult> ShowDialogAsync(WebAppDialogRequest dialogRequest) => _webAppDialogManager.ShowDialogAsync(dialogRequest);

        public IWebAppInputDevices InputDevices { get; }

        /// <summary>
        /// A host that is a widget reloads as a widget does, with its content.
        /// </summary>
        public bool ReloadSupported => _webAppHost is WidgetViewModel;

        public void Reload()
        {
            if (_webAppHost is WidgetViewModel widgetViewModel)
            {
                // The reload task is not awaited, so Reload returns before the widget has finished
                // reloading; on any other host the call does nothing.
                widgetViewModel.ReloadAsync().Forget();
            }
        }

        public async Task NavigateAsync(WebAppNavigationParams navigationParams)
        {
            // The request is built asynchronously first, so a failure in the factory faults the
            // returned task and no navigation starts.
            var navigationRequest = await _webAppNavigationFactory.CreateNavigationRequestAsync(_sourceForm, navigationParams);
            _navigationService.Navigate(navigationRequest);
        }

        public void NavigateHome() => _windowManager.NavigateToHome();

        public void NavigateBack() => _windowManager.NavigateBack();

        public void UrlChanged(string url) => _webAppHost.OnWebAppUrlChange(url);

        /// <summary>
        /// The intents the web app's own app leads somewhere with: those of its transitions, each once.
        /// </summary>
        public IEnumerable<string> Intents
        {
            get
            {
                // An empty app id, or one the repository does not know, yields an empty sequence
                // rather than an error.
                if (string.IsNullOrEmpty(_webAppHost.InAppId) || !_inAppDefinitionRepository.TryGetInApp(_webAppHost.InAppId, out var inAppDefinition))
                {
                    return Enumerable.Empty<string>();
                }

                // External transitions come first, so with external intents A, B and internal
                // intents B, C the result is A, B, C; ToArray builds a fresh array on each read of
                // the property.
                return inAppDefinition.ExternalTransitions.Concat(inAppDefinition.InternalTransitions)
                    .Select(transition => transition.IntentId)
                    .Distinct()
                    .ToArray();
            }
        }

        /// <summary>
        /// The request goes to the server's REST API in the user's session; an error status comes back as the
        /// response's status, as a browser's fetch reports it.
        /// </summary>
        public async Task<WebAppRestResponse> Fetch(WebAppRestRequest restRequest)
        {
            // A missing Rest capability throws instead of returning a status, so the page sees a
            // failed call rather than a response.
            if (!HasCapabilites(WebAppCapabilities.Rest))
            {
                throw new WebAppRestDisabledException();
            }

            // Without a REST session for the Xrm API, nothing is sent and 503 Service Unavailable
            // is returned.
            if (!_backendSession.TryGetRestSession(RestApi.Xrm, out var restSession))
            {
                return new WebAppRestResponse(HttpStatusCode.ServiceUnavailable);
            }

            try
            {
                // The request's path is resolved against the REST session's path before it is
                // executed in the user's HTTP session.
                var response = await _backendSession.HttpSession.ExecuteAsync(restRequest.ToHttpRequest(restSession.Path)).ConfigureAwait(false);
                return new WebAppRestResponse(response);
            }
            catch (HttpRequestStatusException exception)
            {
                // Only status errors become responses; any other exception still faults the
                // returned task.
                return new WebAppRestResponse(exception.StatusCode);
            }
        }

        /// <summary>
        /// Completes when the search form closes: with the record its Apply command closed it with (the first
        /// selection of its result lists), or with no record when it was closed otherwise.
        /// </summary>
        public Task<WebAppSearchResponse> OpenSearchAsync(ObjectTypeName objectTypeName, WebAppSearchQuery searchQuery)
        {
            // The completion source turns the form's dismissed callback into a task; TrySetResult
            // keeps a second callback from throwing, and if the form is never dismissed the task
            // never completes.
            var searchCompletion = new TaskCompletionSource<WebAppSearchResponse>();
            var navigationRequest = _webAppNavigationFactory.CreateSearchNavigationRequest(_sourceForm, objectTypeName, searchQuery, dismissedEvent =>
            {
                searchCompletion.TrySetResult(CreateSearchResponse(dismissedEvent));
                return Task.CompletedTask;
            });
            _navigationService.Navigate(navigationRequest);
            return searchCompletion.Task;
        }

        private static WebAppSearchResponse CreateSearchResponse(FormDismissedEvent dismissedEvent)
        {
            // A selection counts only for a Positive result; among the form's mass data items the
            // first with a selected object wins, so if the first list has none and the second has
            // one, the second's record is used.
            var selectedDataObject = dismissedEvent.Result?.Type == ModalFormResultType.Positive
                ? dismissedEvent.Form?.Context?.GetContextItemsOfType<IMassDataContextItem>()
                    .FirstOrDefault(contextItem => contextItem.SelectedDataObject != null)?.SelectedDataObject
                : null;

            // With no selected object the id is null, and an empty response is returned.
            var selectedGguid = selectedDataObject?[FieldNames.Gguid].GetValue<GUID>();
            return selectedGguid != null
                ? WebAppSearchResponse.CreateWithGuid(selectedGguid)
                : WebAppSearchResponse.CreateEmpty();
        }

        public IWebAppSettings Settings { get; }

        public IWebAppState State => _webAppHost.State;

        public IReadOnlyList<DesignToken> DesignTokens => _webAppStyleProvider.Tokens;

        /// <summary>
        /// An empty URL gives null; RelativeOrAbsolute lets a relative URL through unchanged.
        /// </summary>
        public Uri WebFontStylesheetUri => string.IsNullOrEmpty(_webAppStyleProvider.WebFontStylesheetUrl)
            ? null
            : new Uri(_webAppStyleProvider.WebFontStylesheetUrl, UriKind.RelativeOrAbsolute);

        public void RequestResize(double width, double height) => _webAppHost.RequestResize(width, height);

        /// <summary>
        /// The two-letter code of the current UI culture, so de-DE gives "de".
        /// </summary>
        public string Language => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
    }
}
