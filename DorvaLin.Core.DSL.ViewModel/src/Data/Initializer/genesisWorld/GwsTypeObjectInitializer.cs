/*
 * Writes a fixed GwsType string into each new data object it initializes. The static factory
 * decides whether such an initializer is needed for an in-app id. It looks up the app definition,
 * resolves the first form reachable from the app's initial intent, checks that the form's primary
 * mass-data item has the requested object type, and then searches that item's query filter for an
 * equality comparison on GwsType. If any step finds nothing, the factory returns null, so callers
 * must handle a null result.
 */
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld
{
    public class GwsTypeObjectInitializer : IDataObjectInitializer
    {
        /// <summary>
        /// Holds the value found in the form's filter. The factory never builds an instance with a
        /// null or empty value.
        /// </summary>
        internal string GwsType { get; }

        public GwsTypeObjectInitializer(string gwsType)
        {
            GwsType = gwsType;
        }

        /// <summary>
        /// Runs synchronously. Task.FromResult(true) only supplies an already completed task for
        /// the async interface.
        /// </summary>
        public Task InitializeDataObjectAsync(
            ICoreDataObject coreDataObject, IDataObjectInitializationParameters initializationParameters)
        {
            CoreFieldUtils.CheckRightAndSetValue(coreDataObject[FieldNames.GwsType], GwsType);
            return Task.FromResult(true);
        }

        [CanBeNull]
        public static GwsTypeObjectInitializer CreateIfRequired(
            IInAppDefinitionRepository inAppDefinitionRepository,
            ITransitionResolverService transitionResolverService,
            ObjectType objectType,
            string inAppId)
        {
            // A null or empty id, or the literal base app id, never gets an initializer.
            if (string.IsNullOrEmpty(inAppId) || inAppId == "smartdesign.base")
            {
                return null;
            }

            FormDefinition formDefinition;
            // A missing app, a missing initial intent or no transition with a form all lead to
            // null here.
            if (!TryGetInitialFormForApp(inAppDefinitionRepository, transitionResolverService, inAppId, out formDefinition))
            {
                return null;
            }

            // A null or empty type from the form also gives null instead of an initializer.
            var gwsType = GetGwsTypeFromForm(formDefinition, objectType);
            return string.IsNullOrEmpty(gwsType)
                ? null
                : new GwsTypeObjectInitializer(gwsType);
        }

        private static bool TryGetInitialFormForApp(
            IInAppDefinitionRepository inAppDefinitionRepository,
            ITransitionResolverService transitionResolverService, 
            string inAppId, 
            out FormDefinition formDefinition)
        {
            formDefinition = null;
            InAppDefinition inAppDefinition;
            // The `||` short-circuits, so InitialIntent is read only after TryGetInApp has
            // succeeded.
            if (!inAppDefinitionRepository.TryGetInApp(inAppId, out inAppDefinition) || inAppDefinition.InitialIntent == null)
            {
                return false;
            }

            var possibleTransitions =
                transitionResolverService.GetPossibleTransitionsForIntent(
                    inAppId, inAppDefinition.InitialIntent, true);

            // Only the first transition is used. With an empty sequence, or a first transition
            // without a form, formDefinition stays null and the method returns false.
            formDefinition =
                possibleTransitions.FirstOrDefault()?.FormDefinition;

            return formDefinition != null;
        }

        private static string GetGwsTypeFromForm(
            FormDefinition formDefinition, ObjectType objectType)
        {
            // Every link in the chain is null-conditional, so a missing form, context or primary
            // item gives null. An item of a different object type also gives null.
            var dataObjectItemDefinition = formDefinition?.Context?.GetPrimaryItemOfType<DataObjectMassDataContextItemDefinition>();
            if (dataObjectItemDefinition == null || 
                dataObjectItemDefinition.ObjectType != objectType)
            {
                return null;
            }

            return GetGwsTypeFromQueryFilter(dataObjectItemDefinition.Query?.Filter);
        }

        /// <summary>
        /// Searches the filter tree depth-first and returns the first non-empty match. The operator
        /// of a LogicFilter is not checked, so a match inside any branch counts. Example: a
        /// LogicFilter with sub-filters [number comparison, EqualTo on GwsType with value "A"]
        /// yields "A". If a nested LogicFilter comes first and contains GwsType == "B", then "B"
        /// wins.
        /// </summary>
        private static string GetGwsTypeFromQueryFilter(
            IQueryFilter queryFilter)
        {
            if (queryFilter == null)
            {
                return null;
            }

            if (queryFilter is LogicFilter logicFilter)
            {
                foreach (var subFilter in logicFilter.SubFilters)
                {
                    var result = GetGwsTypeFromQueryFilter(subFilter);
                    if (!string.IsNullOrEmpty(result))
                    {
                        return result;
                    }
                }
            }
            else if (queryFilter is StringComparisonFilter stringComparisonFilter &&
                     stringComparisonFilter.FieldName == FieldNames.GwsType &&
                     stringComparisonFilter.Operator == ComparisonOperator.EqualTo)
            {
                // Only a StringComparisonFilter on the GwsType field using EqualTo matches. Other
                // operators and other filter types fall through to null.
                return stringComparisonFilter.Value;
            }

            return null;
        }
    }
}
