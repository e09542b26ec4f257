/*
 * Builds navigation transitions by matching an intent against the transition definitions of in-app
 * definitions held in a repository. Each candidate definition is filtered by intent ID and
 * resolved to an intent definition, with overrides applied when present. It is then paired with a
 * target form whose States contain the intent's mode. A failure at any of these steps drops that
 * candidate rather than throwing. Forms are looked up first in the owning in-app, then across all
 * in-apps. Results are enumerated lazily, so the repositories are queried only as callers iterate.
 */
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Navigation;
using DorvaLin.Core.DSL.Model.Widget.Property;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Core.Framework.Navigation
{
    public class TransitionResolverService : ITransitionResolverService
    {
        private static readonly ILogger Logger = LogManager.Get<TransitionResolverService>();

        private readonly IInAppDefinitionRepository _inAppDefinitionRepository;
        private readonly IIntentDefinitionRepository _intentDefinitionRepository;

        public TransitionResolverService(IInAppDefinitionRepository inAppDefinitionRepository, IIntentDefinitionRepository intentDefinitionRepository)
        {
            _inAppDefinitionRepository = inAppDefinitionRepository;
            _intentDefinitionRepository = intentDefinitionRepository;
        }

        /// <summary>
        /// Only the source in-app's own transitions are searched, and the first one that resolves
        /// wins. If the indexer throws DefinitionNotFoundException for the ID, the error is logged
        /// and null is returned.
        /// </summary>
        public Transition GetInitialTransitionForInApp(string inAppId)
        {
            try
            {
                var inAppDefinition = _inAppDefinitionRepository[inAppId];
                if (inAppDefinition.InitialIntent == null)
                {
                    return null;
                }
                return GetPossibleTransitionsForIntent(inAppId, inAppDefinition.InitialIntent, true).FirstOrDefault();
            }
            catch (DefinitionNotFoundException)
            {
                Logger.Error($"Cannot find initial transition for in app \"{inAppId}\".");
                return null;
            }
        }

        /// <summary>
        /// Internal transitions are offered only for the in-app whose ID equals sourceInAppId,
        /// while external ones come from every in-app searched. With the flag set, only that in-app
        /// is searched, and an unknown ID gives an empty sequence instead of an exception.
        /// </summary>
        public IEnumerable<Transition> GetPossibleTransitionsForIntent(string sourceInAppId, IntentProperty intentProperty, bool considerTransitionsFromSourceInAppOnly = false)
        {
            if (considerTransitionsFromSourceInAppOnly)
            {
                if (!_inAppDefinitionRepository.TryGetInApp(sourceInAppId, out var inAppDefinition))
                {
                    return Enumerable.Empty<Transition>();
                }

                return PerformTransitionGeneration(inAppDefinition);
            }

            return _inAppDefinitionRepository.InAppDefinitions
                .SelectMany((inAppDefinition) => PerformTransitionGeneration(inAppDefinition));

            // Iterator that yields internal matches before external ones and skips candidates that
            // resolve to null. Its body does not run until the result is enumerated.
            IEnumerable<Transition> PerformTransitionGeneration(InAppDefinition inAppDefinition)
            {
                // This is a case-sensitive string comparison, unlike the case-insensitive suffix
                // match in IntentMatches.
                if (inAppDefinition.Id.Equals(sourceInAppId))
                {
                    var internalTransistions = inAppDefinition.InternalTransitions
                        .Select((transition) => CreateTransitionIfMatchesIntent(inAppDefinition, intentProperty, transition));

                    foreach (var internalTransition in internalTransistions)
                    {
                        if (internalTransition != null)
                        {
                            yield return internalTransition;
                        }
                    }
                }

                var externalTransitions = inAppDefinition.ExternalTransitions
                    .Select((transition) => CreateTransitionIfMatchesIntent(inAppDefinition, intentProperty, transition));

                foreach (var externalTransition in externalTransitions)
                {
                    if (externalTransition != null)
                    {
                        yield return externalTransition;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike GetPossibleTransitionsForIntent, this includes the internal transitions of every
        /// in-app regardless of source. Within each in-app, internal transitions come before
        /// external ones.
        /// </summary>
        public IEnumerable<Transition> GetAllTransitionsForIntent(IntentProperty intentProperty)
        {
            foreach (var inAppDefinition in _inAppDefinitionRepository.InAppDefinitions)
            {
                // Merges both lists so that each definition is tested once, internal ones first.
                var allTransitions = new List<TransitionDefinition>();
                allTransitions.AddRange(inAppDefinition.InternalTransitions);
                allTransitions.AddRange(inAppDefinition.ExternalTransitions);
                foreach (var transitionDefinition in allTransitions)
                {
                    var transition = CreateTransitionIfMatchesIntent(inAppDefinition, intentProperty, transitionDefinition);
                    if (transition != null)
                    {
                        yield return transition;
                    }
                }
            }
        }

        private Transition CreateTransitionIfMatchesIntent(InAppDefinition inAppDefinition, IntentProperty intentProperty, TransitionDefinition transitionDefinition)
        {
            if (!IntentMatches(intentProperty, transitionDefinition))
            {
                return null;
            }

            var intentDefinition = GetIntentDefinition(intentProperty, transitionDefinition.IntentId);
            if (intentDefinition == null)
            {
                return null;
            }

            return CreateTransition(inAppDefinition, intentDefinition, transitionDefinition);
        }

        /// <summary>
        /// A fully qualified intent must equal the transition's IntentId exactly, case included. A
        /// short one matches any ID ending in a dot plus that name, ignoring case. For example, the
        /// short ID "open" matches "docs.Open" but not "docs.reopen".
        /// </summary>
        private bool IntentMatches(IntentProperty sourceIntentProperty, TransitionDefinition transitionDefinition)
        {
            if (sourceIntentProperty.IsFullyQualified && transitionDefinition.IntentId.Equals(sourceIntentProperty.Id))
            {
                return true;
            }

            if (!sourceIntentProperty.IsFullyQualified && transitionDefinition.IntentId.EndsWith($".{sourceIntentProperty.Id}", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A missing definition is logged and turned into null, so the caller skips this candidate
        /// instead of the exception ending the whole enumeration. With overrides, the result is
        /// whatever CreateOverriddenIntent builds from the repository definition.
        /// </summary>
        private IntentDefinition GetIntentDefinition(IntentProperty intentProperty, string fullIntentId)
        {
            try
            {
                var intentDefinition = _intentDefinitionRepository.GetIntentDefinition(fullIntentId);
                if (intentProperty.HasOverrides)
                {
                    return intentDefinition.CreateOverriddenIntent(intentProperty);
                }

                return intentDefinition;
            }
            catch(DefinitionNotFoundException notFoundException)
            {
                Logger.Error("Cannot collect transitions for missing intent definition.", notFoundException);
                return null;
            }
        }

        private Transition CreateTransition(InAppDefinition inAppDefinition, IntentDefinition intentDefinition, TransitionDefinition transitionDefinition)
        {
            var formDefinition = GetFormDefinitionFromInApp(inAppDefinition, transitionDefinition.TargetFormId);
            // A transition needs a target form that has a state keyed by the intent's mode. A
            // missing form, null States or no entry for that mode drops the candidate.
            if (formDefinition?.States == null || !formDefinition.States.ContainsKey(intentDefinition.Mode))
            {
                return null;
            }

            return new Transition(intentDefinition, formDefinition, transitionDefinition.AutoNavigation);
        }
        
        private FormDefinition GetFormDefinitionFromInApp(InAppDefinition inAppDefinition, string formId)
        {
            // The owning in-app's forms take precedence, and only on a miss are all in-apps
            // scanned.
            if (inAppDefinition.Forms != null && inAppDefinition.Forms.TryGetValue(formId, out var formDefinition))
            {
                return formDefinition;
            }

            return GetFormDefinition(formId);
        }

        private FormDefinition GetFormDefinition(string formId)
        {
            foreach (var inAppDefinition in _inAppDefinitionRepository.InAppDefinitions)
            {
                // Forms may be null here, as in the owning-in-app lookup above; the first in-app
                // in repository order that has the ID wins.
                if (inAppDefinition.Forms != null && inAppDefinition.Forms.TryGetValue(formId, out var formDefinition))
                {
                    return formDefinition;
                }
            }
            // Returning null here makes CreateTransition drop the candidate.
            return null;
        }
    }
}
