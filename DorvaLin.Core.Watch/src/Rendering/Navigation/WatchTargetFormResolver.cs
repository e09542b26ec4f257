using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Navigation;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Watch.Rendering.Navigation.Validation;

namespace DorvaLin.Core.Watch.Rendering.Navigation
{
    /// <summary>
    /// The default <see cref="IWatchTargetFormResolver"/> implementation.
    /// Selects the most specific <see cref="Transition"/>.
    /// If multiple transitions exist which are specific enough the one with the highest priority will be returned.
    /// If no <see cref="Transition"/>s exist null will be returned.
    /// </summary>
    public class WatchTargetFormResolver : IWatchTargetFormResolver
    {
        private readonly IWatchInAppDefinitionRepository _inAppDefinitionRepository;
        private readonly TransitionComparer _transitionComparer;
        private readonly ContextConstraintMatcher _constraintMatcher;

        /// <summary>
        /// Creates a new instance of the <see cref="WatchTargetFormResolver"/> class.
        /// </summary>
        /// <param name="inAppDefinitionRepository">
        /// This repository is used to access all <see cref="InAppDefinition"/>s.
        /// </param>
        /// <param name="transitionComparer">
        /// This <see cref="IComparer{T}"/> is used to check which <see cref="Transition"/> is the most specific.
        /// </param>
        /// <param name="constraintMatcher">
        /// This instance is used to check if an <see cref="IContextConstraint"/> matches a <see cref="ICoreDataObject"/>.
        /// </param>
        public WatchTargetFormResolver(IWatchInAppDefinitionRepository inAppDefinitionRepository, TransitionComparer transitionComparer, ContextConstraintMatcher constraintMatcher)
        {
            _inAppDefinitionRepository = inAppDefinitionRepository;
            _transitionComparer = transitionComparer;
            _constraintMatcher = constraintMatcher;
        }

        /// <inheritdoc />
        public FormDefinition Resolve(string sourceAppId, string intentId)
        {
            return Resolve(sourceAppId, intentId, (ICoreDataObject)null);
        }

        /// <inheritdoc />
        public FormDefinition Resolve(string sourceAppId, string intentId, ICoreDataObject coreDataObject)
        {
            // A null or empty app id or intent id yields no form, and the repository is never
            // queried.
            if (string.IsNullOrEmpty(sourceAppId)
                || string.IsNullOrEmpty(intentId))
            {
                return null;
            }

            // The comparer decides the order. Per the class summary, the most specific and then
            // the highest priority transition comes first, and an empty result gives null.
            return GetPossibleForms(sourceAppId, intentId)
                .Select(form => CreateTransition(intentId, form))
                .Where(transition => MatchesConstraint(transition, coreDataObject))
                .Select(transition => transition)
                .OrderBy(transition => transition, _transitionComparer)
                .FirstOrDefault()?.FormDefinition;
        }

        private IEnumerable<FormDefinition> GetPossibleForms(string sourceAppId, string intentId)
        {
            foreach (var inAppDefinition in _inAppDefinitionRepository.InAppDefinitions)
            {
                // Internal transitions count only for the source app, while external transitions
                // of every app are considered.
                if (sourceAppId.Equals(inAppDefinition.Id))
                {
                    foreach (var internalTransition in inAppDefinition.InternalTransitions)
                    {
                        if (!intentId.Equals(internalTransition.IntentId))
                        {
                            continue;
                        }

                        // The indexer is used directly, so a target form id missing from Forms
                        // fails here.
                        yield return inAppDefinition.Forms[internalTransition.TargetFormId];
                    }
                }

                foreach (var externalTransition in inAppDefinition.ExternalTransitions)
                {
                    if (!intentId.Equals(externalTransition.IntentId))
                    {
                        continue;
                    }

                    yield return inAppDefinition.Forms[externalTransition.TargetFormId];
                }
            }
        }

        private Transition CreateTransition(string intentId, FormDefinition formDefinition)
        {
            // A transition is rebuilt only so that the comparer can rank the forms.
            return new Transition(new IntentDefinition(intentId), formDefinition, null);
        }

        private bool MatchesConstraint(Transition transition, ICoreDataObject coreDataObject)
        {
            var importedDataObject = GetImportedDataObjectContextItemDefinition(transition);
            // A form that imports no typed data object accepts any data object, including null.
            if (importedDataObject?.ObjectType == null)
            {
                return true;
            }

            // A null data object fails against any typed import.
            if (importedDataObject.ObjectType != coreDataObject?.ObjectType)
            {
                return false;
            }

            // When the object type matches and there is no constraint, the form matches.
            if (importedDataObject.Constraint == null)
            {
                return true;
            }

            return _constraintMatcher.Matches(importedDataObject.Constraint, coreDataObject);
        }

        private DataObjectContextItemDefinition GetImportedDataObjectContextItemDefinition(Transition transition)
        {
            return transition?.FormDefinition?.Context?.GetPrimaryItemOfType<DataObjectContextItemDefinition>();
        }
    }
}
