/*
 * Turns intents, transitions and in-app startups into NavigationRequests. For an intent without a
 * fixed form, registered custom factories are tried first in registration order. Otherwise the
 * transition resolver's transitions are filtered by form id and matched against the exported
 * context, and the first match builds the target form through the form factory. In-app initial
 * navigations read the in-app definition's initial intent and take its first transition. A
 * transition with an auto navigation recursively builds a follow-up request from the target form.
 * The custom factory list is locked on every access and read as a snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Navigation
{
    /// <summary>
    /// Decides where an intent or transition leads: custom navigation targets first, then the
    /// transitions of the in-app definitions whose target form context matches the exported
    /// context. The startup and group navigations open the app selection in-app.
    /// </summary>
    internal class NavigationDecisionService : INavigationDecisionService, ICustomNavigationTargetRegistry
    {
        /// <summary>
        /// Consulted only for an in-app's initial intent.
        /// </summary>
        private readonly IInAppDefinitionRepository _inAppDefinitionRepository;
        private readonly ITransitionResolverService _transitionResolverService;
        private readonly IFormViewModelFactory _formViewModelFactory;
        private readonly IContextMatcher _contextMatcher;
        /// <summary>
        /// Guarded by a lock on the list itself; readers work on array snapshots taken under that
        /// lock.
        /// </summary>
        private readonly List<ICustomNavigationRequestFactory> _customNavigationRequestFactories = new List<ICustomNavigationRequestFactory>();

        public NavigationDecisionService(IInAppDefinitionRepository inAppDefinitionRepository,
                                         ITransitionResolverService transitionResolverService,
                                         IFormViewModelFactory formViewModelFactory,
                                         IContextMatcher contextMatcher)
        {
            _inAppDefinitionRepository = inAppDefinitionRepository;
            _transitionResolverService = transitionResolverService;
            _formViewModelFactory = formViewModelFactory;
            _contextMatcher = contextMatcher;
        }

        #region ICustomNavigationTargetRegistry

        public void RegisterFactory(ICustomNavigationRequestFactory customNavigationRequestFactory)
        {
            // The lock lets registration run alongside snapshot reads.
            lock (_customNavigationRequestFactories)
            {
                _customNavigationRequestFactories.Add(customNavigationRequestFactory);
            }
        }

        public bool CanCreateNavigationRequest(IFormViewModel sourceForm, IntentProperty intentProperty)
        {
            // True as soon as any registered factory claims the source form and intent.
            return GetCustomNavigationRequestFactories().Any(factory => factory.CanCreate(sourceForm, intentProperty));
        }

        public bool TryCreateNavigationRequest(IFormViewModel sourceForm, IntentProperty intentProperty, NavigationFlags navigationFlags, out NavigationRequest navigationRequest)
        {
            foreach (var factory in GetCustomNavigationRequestFactories())
            {
                // CanCreate is checked first. A factory that claims the intent but fails TryCreate
                // falls through to the next factory.
                if (factory.CanCreate(sourceForm, intentProperty) && factory.TryCreate(sourceForm, intentProperty, navigationFlags, out navigationRequest))
                {
                    return true;
                }
            }

            // The out parameter must be assigned when no factory succeeds.
            navigationRequest = null;
            return false;
        }

        private ICustomNavigationRequestFactory[] GetCustomNavigationRequestFactories()
        {
            lock (_customNavigationRequestFactories)
            {
                // The copy is made under the lock, and factories run outside it, so a registration
                // during a loop does not disturb the enumeration.
                return _customNavigationRequestFactories.ToArray();
            }
        }

        #endregion

        public bool StartupNavigationAvailable()
        {
            // True only when the app selection in-app exists, has an initial intent, and that
            // intent has at least one transition.
            return GetInitialTransition(DefaultDefinitionIds.Apps.AppSelection) != null;
        }

        public NavigationRequest CreateStartupNavigationRequest(NavigationFlags navigationFlags = NavigationFlags.None)
        {
            // The caller's flags are kept and the startup and root-group flags are added; there is
            // no source form.
            var options = new NavigationOptions(navigationFlags | NavigationFlags.StartupNavigation | NavigationFlags.RootGroupNavigation);
            return CreateInAppInitialNavigationRequest(null, DefaultDefinitionIds.Apps.AppSelection, options);
        }

        public NavigationRequest CreateSubGroupNavigationRequest(IFormViewModel sourceForm, Action<NavigationOptions> navigationOptionsBuilder = null)
        {
            // The builder runs after the sub-group flag is set, so it can add to the options.
            var options = new NavigationOptions(NavigationFlags.SubGroupNavigation);
            navigationOptionsBuilder?.Invoke(options);
            return CreateInAppInitialNavigationRequest(sourceForm, DefaultDefinitionIds.Apps.AppSelection, options);
        }

        public NavigationRequest CreateInAppInitialNavigationRequest(IFormViewModel sourceForm, string inAppId, Action<NavigationOptions> navigationOptionsBuilder = null)
        {
            var options = new NavigationOptions(NavigationFlags.AppNavigation);
            navigationOptionsBuilder?.Invoke(options);
            return CreateInAppInitialNavigationRequest(sourceForm, inAppId, options);
        }

        private NavigationRequest CreateInAppInitialNavigationRequest(IFormViewModel sourceForm, string inAppId, INavigationOptions navigationOptions)
        {
            var transition = GetInitialTransition(inAppId);
            // A missing in-app, a missing initial intent and an intent with no transition all end
            // here.
            if (transition == null)
            {
                throw new InvalidNavigationException($"In app \"{inAppId}\" has no initial navigation.");
            }

            return CreateNavigationRequestFromTransition(sourceForm, transition, navigationOptions);
        }

        public NavigationRequest CreateNavigationRequest(IFormViewModel sourceForm, IntentProperty intentProperty, INavigationOptions navigationOptions = null)
        {
            return CreateNavigationRequest(sourceForm, intentProperty, null, navigationOptions);
        }

        public NavigationRequest CreateNavigationRequest(IFormViewModel sourceForm, IntentProperty intentProperty, string formId, INavigationOptions navigationOptions = null)
        {
            // Only the custom factories use these flags; they are None when no options are given.
            var navigationFlags = navigationOptions?.Flags ?? NavigationFlags.None;
            // Giving a formId skips the custom factories, so an explicit form always resolves
            // through transitions.
            if (formId == null && TryCreateNavigationRequest(sourceForm, intentProperty, navigationFlags, out var customNavigationRequest))
            {
                return customNavigationRequest;
            }

            foreach (var transition in GetTransitions(sourceForm, intentProperty, formId))
            {
                // The first transition, in resolver order, whose form context matches wins.
                // Without options, a null exported context is matched.
                var contextMatch = _contextMatcher.MatchTransitionContext(navigationOptions?.ExportedContext, transition.FormDefinition.Context);
                if (contextMatch.Success)
                {
                    return CreateNavigationRequest(sourceForm, transition, contextMatch, navigationOptions);
                }
            }

            throw new InvalidNavigationException($"No navigation target found for intent \"{intentProperty.Id}\".");
        }

        public NavigationRequest CreateNavigationRequestFromTransition(IFormViewModel sourceForm, Transition transition, INavigationOptions navigationOptions = null)
        {
            // Unlike the intent path, only this one transition is tried, and a mismatch throws
            // instead of moving on.
            var contextMatch = _contextMatcher.MatchTransitionContext(navigationOptions?.ExportedContext, transition.FormDefinition.Context);
            if (!contextMatch.Success)
            {
                throw new InvalidNavigationException($"The context of form \"{transition.FormDefinition.Id}\" does not match the exported context.");
            }

            return CreateNavigationRequest(sourceForm, transition, contextMatch, navigationOptions);
        }

        /// <summary>
        /// Follows the order of CreateNavigationRequest without building forms: custom factories
        /// first, then any transition whose context matches.
        /// </summary>
        public bool HasNavigationTarget(IFormViewModel sourceForm, IntentProperty intentProperty, IContextItem exportedContextItem)
        {
            if (CanCreateNavigationRequest(sourceForm, intentProperty))
            {
                return true;
            }

            // The single item is exported as the main context; a null item matches against a null
            // context.
            var exportedContext = exportedContextItem == null ? null : new ExportedContext().ExportMain(exportedContextItem);
            return GetTransitions(sourceForm, intentProperty, null)
                .Any(transition => _contextMatcher.MatchTransitionContext(exportedContext, transition.FormDefinition.Context).Success);
        }

        private IEnumerable<Transition> GetTransitions(IFormViewModel sourceForm, IntentProperty intentProperty, string formId)
        {
            // Without a source form (startup, links, protocol activation) every in-app's
            // transitions for the intent count.
            var transitions = sourceForm?.InAppId != null
                ? _transitionResolverService.GetPossibleTransitionsForIntent(sourceForm.InAppId, intentProperty)
                : _transitionResolverService.GetAllTransitionsForIntent(intentProperty);

            // Without a formId every transition counts; with one, only transitions to that form
            // definition id remain.
            return formId == null ? transitions : transitions.Where(transition => transition.FormDefinition.Id == formId);
        }

        private Transition GetInitialTransition(string inAppId)
        {
            // Returns null instead of throwing, so StartupNavigationAvailable can test
            // availability and the initial request path decides to throw.
            if (!_inAppDefinitionRepository.TryGetInApp(inAppId, out var inAppDefinition) || inAppDefinition.InitialIntent == null)
            {
                return null;
            }

            // The first transition the resolver returns is taken.
            return _transitionResolverService.GetPossibleTransitionsForIntent(inAppId, inAppDefinition.InitialIntent, true).FirstOrDefault();
        }

        private NavigationRequest CreateNavigationRequest(IFormViewModel sourceForm, Transition transition, ContextMatch contextMatch, INavigationOptions navigationOptions)
        {
            // Form parameters are null when no options are given.
            var targetForm = _formViewModelFactory.CreateNavigationTargetForm(transition, contextMatch, navigationOptions?.FormParameters);
            var navigationRequest = new NavigationRequest(transition.Intent, sourceForm, targetForm, navigationOptions?.Flags ?? NavigationFlags.None);

            // The auto navigation starts from the target form with its primary context item.
            if (transition.AutoNavigation != null)
            {
                // Fresh options are used, so the original flags, form parameters and exported
                // context do not carry into the auto navigation.
                var autoNavigationOptions = new NavigationOptions();
                // Only a primary context item of the target form is exported; without one, no
                // context is exported.
                if (targetForm.Context != null && targetForm.Context.TryGetPrimary<IContextItem>(out var primaryContextItem))
                {
                    autoNavigationOptions.WithExportedContext(context => context.ExportMain(primaryContextItem));
                }

                var autoIntent = new IntentProperty(transition.AutoNavigation.IntentId, transition.AutoNavigation.Mode);
                // Goes through the public intent path, so custom factories are tried first, an
                // auto target's own auto navigation chains further, and no match throws
                // InvalidNavigationException.
                navigationRequest.AutoNavigationRequest = CreateNavigationRequest(targetForm, autoIntent, autoNavigationOptions);
            }

            return navigationRequest;
        }
    }
}
