/*
 * Opens an in-app whose identifier is the single path part of an "app" activation call, provided
 * that in-app exists and can stand alone. HandleCallAsync checks the shape of the call,
 * TryExtractDestination takes the identifier, IsAppAvailable checks it against both repositories,
 * and OpenApp builds and submits the navigation request. Problems with shape or availability raise
 * UnrecognizedActivationLinkException, which LinkActivationService turns into an offer to open the
 * link in a browser. All work is synchronous, so the returned task is always already completed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.InApp;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Features.LinkActivation.Handler
{
    [LinkActivationHandler("app", RequiresSession = true)]
    public class OpenAppLinkActivationHandler : ILinkActivationHandler
    {
        private readonly INavigationDecisionService _navigationDecisionService;
        private readonly INavigationService _navigationService;
        private readonly IInAppDefinitionRepository _inAppDefinitionRepository;
        private readonly IAppNetworkItemRepository _appNetworkItemRepository;
        /// <summary>
        /// Initializes a new instance of the <see cref="OpenAppLinkActivationHandler"/> class.
        /// </summary>
        public OpenAppLinkActivationHandler(INavigationDecisionService navigationDecisionService, INavigationService navigationService,
            IInAppDefinitionRepository inAppDefinitionRepository, IAppNetworkItemRepository appNetworkItemRepository)
        {
            _navigationDecisionService = navigationDecisionService;
            _navigationService = navigationService;
            _inAppDefinitionRepository = inAppDefinitionRepository;
            _appNetworkItemRepository = appNetworkItemRepository;
        }

        /// <summary>
        /// Accepts at most one part and no query parameters, with null collections counting as
        /// empty. For example, parts ["x"] opens "x", while ["x","y"] or any parameter at all is
        /// rejected before any lookup happens.
        /// </summary>
        public Task HandleCallAsync(IReadOnlyCollection<string> parts, IReadOnlyDictionary<string, string> parameters)
        {
            if ((parts != null && parts.Count > 1) || (parameters != null && parameters.Count > 0))
            {
                throw new UnrecognizedActivationLinkException();
            }

            // A call with no parts is not an error: it finishes without navigating and without
            // throwing.
            if (!TryExtractDestination(parts, out string inAppID))
            {
                return Task.CompletedTask;
            }

            // An empty identifier fails this check too, so it is reported as unrecognized rather
            // than navigated to.
            if (!IsAppAvailable(inAppID))
            {
                throw new UnrecognizedActivationLinkException();
            }

            OpenApp(inAppID);

            return Task.CompletedTask;
        }

        private bool TryExtractDestination(IReadOnlyCollection<string> parts, out string inAppID)
        {
            if (parts == null || !parts.Any())
            {
                inAppID = string.Empty;
                return false;
            }

            inAppID = parts.ElementAt(0);
            return true;
        }

        private bool IsAppAvailable(string inAppId)
        {
            if (string.IsNullOrEmpty(inAppId))
            {
                return false;
            }

            // All three conditions must hold: the definition exists, it is marked Standalone, and
            // the network item repository also knows the identifier. The network item itself is
            // discarded, since only its presence matters.
            return _inAppDefinitionRepository.TryGetInApp(inAppId, out var inAppDefinition)
                && inAppDefinition.Standalone
                && _appNetworkItemRepository.TryGetInApp(inAppId, out _);
        }

        private void OpenApp(string inAppId)
        {
            NavigationRequest request = _navigationDecisionService.CreateInAppInitialNavigationRequest(null, inAppId);

            _navigationService.Navigate(request);
        }
    }
}
