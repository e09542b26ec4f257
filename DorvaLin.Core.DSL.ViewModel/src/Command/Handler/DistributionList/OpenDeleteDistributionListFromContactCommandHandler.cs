/*
 * Supplies, for the Open backend, the two filters that decide which distribution lists can be
 * picked when removing a list from a contact. Type must equal the database value of the possible
 * value whose DisplayId is the native distribution-list type. Status must differ from the database
 * value of the possible value whose DisplayId is "Closed". Both comparisons use
 * GuidAsStringComparisonFilter, both filters read the EmailDistributionList object type
 * definition, and each yields null when that definition is not found.
 */
using LorleRix.Backend;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Selector;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Layout;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using LorleRix.Backend.Services.DistributionLists;
using System.Linq;
using Backend = LorleRix.Backend.Server.XrmBackend;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.DistributionList
{
    [HandlerForCommand("dorvalin.internal.delete_distribution_from_contact", Backend = Backend.Open)]
    public class OpenDeleteDistributionListFromContactCommandHandler : DeleteDistributionListFromContactCommandHandler
    {
        public OpenDeleteDistributionListFromContactCommandHandler(IBackend backend, ICoreDataObjectSelector coreDataObjectSelector, IWindowManager windowManager,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IBackendDistributionListHandler backendDistributionListHandler) : base(backend, coreDataObjectSelector, windowManager,
                objectTypeDefinitionRepository, backendDistributionListHandler)
        {
        }

        protected override IQueryFilter CreateFilterToShowOnlyDistributionListsWithProductType()
        {
            // Without the definition no type value can be resolved, so null is returned in place
            // of a filter.
            if (!ObjectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.EmailDistributionList, out var distributionListObjectTypeDefinition))
            {
                return null;
            }

            // The handler's NativeDistributionListType is used here as a DisplayId and is turned
            // into the stored value that the Type field is compared with.
            string displayId = GetValueForDistributionTypeByDisplayID(distributionListObjectTypeDefinition, FieldNames.EmailDistributionList.Type, this.BackendDistributionListHandler.NativeDistributionListType);
            return new GuidAsStringComparisonFilter(FieldNames.EmailDistributionList.Type, ComparisonOperator.Equal, displayId);
        }

        protected override IQueryFilter CreateFilterToFilterOutClosedDistributionLists()
        {
            if (!ObjectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.EmailDistributionList, out var distributionListObjectTypeDefinition))
            {
                return null;
            }

            string closedStatusDisplayID = GetValueForDistributionTypeByDisplayID(distributionListObjectTypeDefinition,
                                                      FieldNames.EmailDistributionList.Status, "Closed");
            // If no possible value has the DisplayId "Closed", closedStatusDisplayID is null and
            // the filter compares Status as not equal to null.
            return new GuidAsStringComparisonFilter(FieldNames.EmailDistributionList.Status, ComparisonOperator.NotEqual, closedStatusDisplayID);
        }

        private string GetValueForDistributionTypeByDisplayID(IObjectTypeDefinition objectTypeDefinition, FieldName fieldName, string displayID)
        {
            var distributionListTypeFieldDefinition = objectTypeDefinition.Fields[fieldName];

            // A null field definition ends the lookup early with null. A null PossibleValues list
            // does the same, and so, through FirstOrDefault, does a missing DisplayId match.
            if (distributionListTypeFieldDefinition == null)
            {
                return null;
            }

            var possibleValues = distributionListTypeFieldDefinition.PossibleValues;

            if (possibleValues == null)
            {
                return null;
            }

            // For example, with displayID "Closed" the first possible value whose DisplayId is
            // exactly "Closed" is chosen and its database value is returned. A DisplayId of
            // "closed" in lower case would not match.
            IPossibleValue distributionListType =
                possibleValues.FirstOrDefault(possibleValue => string.Equals(possibleValue.DisplayId, displayID));

            string type = distributionListType?.GetDatabaseValue<string>();

            return type;
        }
    }
}
