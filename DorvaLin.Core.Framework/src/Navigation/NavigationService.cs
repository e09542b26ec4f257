/*
 * Sends every navigation to the window manager. The overloads that take a transition or an intent
 * property first have the decision service build a NavigationRequest from the source form and
 * options. They then pass it through the request overload, so all three paths end in the same
 * `_windowManager.Navigate` call.
 */
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Core.Framework.Navigation
{
    /// <summary>
    /// Performs navigations in the window: transitions and intents are first turned into a
    /// navigation request by the decision service.
    /// </summary>
    public class NavigationService : INavigationService
    {
        private readonly IWindowManager _windowManager;
        private readonly INavigationDecisionService _navigationDecisionService;

        public NavigationService(IWindowManager windowManager, INavigationDecisionService navigationDecisionService)
        {
            _windowManager = windowManager;
            _navigationDecisionService = navigationDecisionService;
        }

        public void Navigate(NavigationRequest navigationRequest)
        {
            _windowManager.Navigate(navigationRequest);
        }

        public void Navigate(IFormViewModel sourceForm, Transition transition, INavigationOptions navigationOptions = null)
        {
            // The decision service's result goes to the window manager as it comes back. Any null
            // handling is left to the window manager.
            Navigate(_navigationDecisionService.CreateNavigationRequestFromTransition(sourceForm, transition, navigationOptions));
        }

        public void Navigate(IFormViewModel sourceForm, IntentProperty intentProperty, INavigationOptions navigationOptions = null)
        {
            Navigate(_navigationDecisionService.CreateNavigationRequest(sourceForm, intentProperty, navigationOptions));
        }
    }
}
