/*
 * Supplies, for the Gw backend, the two filters that limit which distribution lists the
 * add-from-contact-list command offers. The Type field must equal the native distribution-list
 * type string, and the Status field must differ from the stored form of the closed value.
 */
using LorleRix.Backend;
using DorvaLin.Core.DSL.ViewModel.Data.Selector;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Layout;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using Backend = LorleRix.Backend.Server.XrmBackend;
using System.Linq;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.Backend.Services.DistributionLists;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.DistributionList
{
    [HandlerForCommand("smartdesign.distribution.add_from_contact_list_to_distribution", Backend = Backend.Gw)]
    public class GwAddFromContactListToDistributionCommandHandler : AddFromContactListToDistributionCommandHandler
    {
        public GwAddFromContactListToDistributionCommandHandler(IBackend backend, ICoreDataObjectSelector coreDataObjectSelector, IWindowManager windowManager,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IBackendDistributionListHandler backendDistributionListHandler) : base(backend, coreDataObjectSelector, windowManager,
                objectTypeDefinitionRepository, backendDistributionListHandler)
        {
        }

        protected override IQueryFilter CreateFilterToShowOnlyDistributionListsWithProductType()
        {
            // This is plain string equality against the backend handler's
            // NativeDistributionListType.
            return new StringComparisonFilter(FieldNames.EmailDistributionList.Type, ComparisonOperator.Equal, this.BackendDistributionListHandler.NativeDistributionListType);
        }

        protected override IQueryFilter CreateFilterToFilterOutClosedDistributionLists()
        {
            IPossibleValue closedPossibleValue;
            // If either lookup fails, closedPossibleValue is left null. A missing definition or a
            // missing Status field therefore still yields a filter, one that compares Status as
            // not equal to null.
            if (!ObjectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.EmailDistributionList, out var distributionListObjectTypeDefinition) ||
                !distributionListObjectTypeDefinition.Fields.TryGetValue(FieldNames.EmailDistributionList.Status, out var statusFieldDefinition))
            {
                closedPossibleValue = null;
            }
            else
            {
                // The last possible value is taken as the closed status. A null or empty
                // PossibleValues list gives null here.
                closedPossibleValue = statusFieldDefinition.PossibleValues?.LastOrDefault();
            }
            // GetDatabaseValue<string> yields the stored form of the closed value, and Status is
            // compared against that stored form.
            return new StringComparisonFilter(FieldNames.EmailDistributionList.Status, ComparisonOperator.NotEqual, closedPossibleValue?.GetDatabaseValue<string>());
        }
    }
}
