/*
 * Handles the "app" protocol call by opening one in-app area. The call must carry exactly one path
 * part, taken as the in-app ID. Any other count throws a ProtocolHandlerException, which the
 * calling service catches and shows as an error dialog. The ID goes to the navigation decision
 * service to build an initial navigation request, which the navigation service then carries out,
 * so the returned task is already complete.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Features.ProtocolActivation.Handler
{
    [ProtocolHandler("app", RequiresSession = true)]
    public class OpenAppProtocolHandler : IProtocolHandler
    {
        private readonly INavigationDecisionService _navigationDecisionService;

        private readonly INavigationService _navigationService;

        public OpenAppProtocolHandler(INavigationDecisionService navigationDecisionService,
                                      INavigationService navigationService)
        {
            _navigationDecisionService = navigationDecisionService;
            _navigationService = navigationService;
        }

        public Task HandleCallAsync(IReadOnlyCollection<string> parts, IReadOnlyDictionary<string, string> parameters)
        {
            ExtractDestination(parts, out string appId);

            OpenApp(appId);

            return Task.CompletedTask;
        }

        private void ExtractDestination(IReadOnlyCollection<string> parts, out string inAppID)
        {
            // For example, "app/inapp1" yields parts {"inapp1"} and passes. "app/a/b" yields two
            // parts and is rejected, as is "app" with no parts.
            if (parts.Count != 1)
            {
                throw new ProtocolHandlerException("Invalid number of parameters specified for opening an app.");
            }

            inAppID = parts.ElementAt(0);
        }

        private void OpenApp(string inAppId)
        {
            NavigationRequest navigationRequest = _navigationDecisionService.CreateInAppInitialNavigationRequest(null, // no current page
                                                                                                                 inAppId);

            _navigationService.Navigate(navigationRequest);
        }
    }
}
