/*
 * Supplies, for the Open backend, the filters that limit which distribution lists the
 * add-from-contact-list command offers. Each filter looks up a possible value of a selection field
 * by its DisplayId: the native distribution-list type for the Type field, and the literal "Closed"
 * for the Status field. The field is then compared with that value's database value using
 * GuidAsStringComparisonFilter. When an object type definition cannot be found, the method returns
 * null instead of a filter.
 */
using LorleRix.Backend;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Selector;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using System.Linq;
using LorleRix.Backend.Services.DistributionLists;
using Backend = LorleRix.Backend.Server.XrmBackend;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.DistributionList
{
    [HandlerForCommand("smartdesign.distribution.add_from_contact_list_to_distribution", Backend = Backend.Open)]
    public class OpenAddFromContactListToDistributionCommandHandler : AddFromContactListToDistributionCommandHandler
    {
        public OpenAddFromContactListToDistributionCommandHandler(IBackend backend, ICoreDataObjectSelector coreDataObjectSelector, IWindowManager windowManager,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IBackendDistributionListHandler backendDistributionListHandler) : base(backend, coreDataObjectSelector, windowManager,
                objectTypeDefinitionRepository, backendDistributionListHandler)
        {
        }

        protected override IQueryFilter CreateFilterToShowOnlyDistributionListsWithProductType()
        {
            // The type definition is looked up by RecordTypeNameToPick, while the status filter
            // below uses ObjectTypeNames.EmailDistributionList.
            if (!ObjectTypeDefinitionRepository.TryGetObjectTypeDefinition(RecordTypeNameToPick, out var distributionListObjectTypeDefinition))
            {
                return null;
            }

            // NativeDistributionListType is matched against the DisplayId of the Type field's
            // possible values, not against their stored values. The stored value of the match
            // becomes the comparison value, or null when nothing matches.
            string displayId = GetValueForDistributionTypeByDisplayID(distributionListObjectTypeDefinition, FieldNames.EmailDistributionList.Type, this.BackendDistributionListHandler.NativeDistributionListType);
            return new GuidAsStringComparisonFilter(FieldNames.EmailDistributionList.Type, ComparisonOperator.Equal, displayId);
        }

        protected override IQueryFilter CreateFilterToFilterOutClosedDistributionLists()
        {
            if (!ObjectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.EmailDistributionList, out var distributionListObjectTypeDefinition))
            {
                return null;
            }

            // The closed status is found only through the exact DisplayId "Closed", so a possible
            // value with any other DisplayId is never treated as closed.
            string closedStatusDisplayID = GetValueForDistributionTypeByDisplayID(distributionListObjectTypeDefinition,
                                                      FieldNames.EmailDistributionList.Status, "Closed");
            return new GuidAsStringComparisonFilter(FieldNames.EmailDistributionList.Status, ComparisonOperator.NotEqual, closedStatusDisplayID);
        }

        /// <summary>
        /// Returns, as a string, the database value of the first possible value of fieldName whose
        /// DisplayId equals displayID under ordinal, case-sensitive comparison. It returns null if
        /// the field, its possible values or a match is missing.
        /// </summary>
        private string GetValueForDistributionTypeByDisplayID(IObjectTypeDefinition objectTypeDefinition, FieldName fieldName, string displayID)
        {
            var distributionListTypeFieldDefinition = objectTypeDefinition.Fields[fieldName];

            if (distributionListTypeFieldDefinition == null)
            {
                return null;
            }

            var possibleValues = distributionListTypeFieldDefinition.PossibleValues;

            if (possibleValues == null)
            {
                return null;
            }

            IPossibleValue distributionListType =
                possibleValues.FirstOrDefault(possibleValue => string.Equals(possibleValue.DisplayId, displayID));

            string type = distributionListType?.GetDatabaseValue<string>();

            return type;
        }
    }
}
