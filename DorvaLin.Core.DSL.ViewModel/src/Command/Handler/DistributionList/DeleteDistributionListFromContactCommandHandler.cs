/*
 * Removes the link between a contact and a distribution list that the user picks. The contact is
 * the command's source record and the distribution list is the picked record, and the base handler
 * for deleting the connection reads both through the two overridden properties. Picking works only
 * when the command comes from a DistributionListViewModel widget. That widget's mass-data context
 * item gets a query that combines a product-type filter with a not-closed filter, and the record
 * selector shows the matching lists. Backend-specific subclasses supply the two filters, and the
 * Gw variant here compares plain string values.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Data.Selector;
using DorvaLin.Core.DSL.ViewModel.Widget.Distribution;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using LorleRix.Backend;
using Backend = LorleRix.Backend.Server.XrmBackend;
using DorvaLin.Core.DSL.Model;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.DSL.Model.Widget.Property;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using LorleRix.Backend.Services.DistributionLists;
using System.Linq;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.DistributionList
{
    public abstract class DeleteDistributionListFromContactCommandHandler : DeleteConnectionBetweenContactAndDistributionListCommandHandlerBase
    {
        /// <summary>
        /// Shows the candidate distribution lists built by PickRecordAsync and returns the one the
        /// user chooses.
        /// </summary>
        private readonly ICoreDataObjectSelector _coreDataObjectSelector;

        protected readonly IObjectTypeDefinitionRepository ObjectTypeDefinitionRepository;
        protected readonly IBackendDistributionListHandler BackendDistributionListHandler;

        protected override ICoreDataObject DistributionList => PickedRecord;

        protected override ICoreDataObject Contact => SourceRecord;

        protected DeleteDistributionListFromContactCommandHandler(IBackend backend, ICoreDataObjectSelector coreDataObjectSelector, IWindowManager windowManager,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IBackendDistributionListHandler backendDistributionListHandler)
            : base(backend, windowManager)
        {
            _coreDataObjectSelector = coreDataObjectSelector;
            BackendDistributionListHandler = backendDistributionListHandler;
            ObjectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        protected override async Task<ICoreDataObject> PickRecordAsync(IFormViewModel sourceForm)
        {
            // Without an execution context, or when the source widget is not a
            // DistributionListViewModel, there is no context item to query. In that case null is
            // returned and no selector is shown.
            var currentDistributionListMassDataContextItem =
                ExecutionContext?.SourceWidget is DistributionListViewModel distributionListViewModel
                    ? distributionListViewModel.GetClonedMassDataContextItem()
                    : null;

            if (currentDistributionListMassDataContextItem == null)
            {
                return null;
            }

            // The query is replaced with one that holds only the pick filter, so the selector
            // lists just the distribution lists that pass both subclass filters. Definition.Label
            // is passed to the selector together with the form.
            currentDistributionListMassDataContextItem.Query = new Query { Filter = CreateFilterForPickableRecords() };
            return await
                       _coreDataObjectSelector.SelectAsync(sourceForm, currentDistributionListMassDataContextItem, Definition.Label)
                   ;
        }

        private IQueryFilter CreateFilterForPickableRecords()
        {
            IQueryFilter filterToShowOnlyDistributionListsWithProductType = CreateFilterToShowOnlyDistributionListsWithProductType();
            IQueryFilter filterToFilterOutClosedDistributionLists = CreateFilterToFilterOutClosedDistributionLists();

            // Both conditions must hold: a list can be picked only if its type matches and its
            // status is not the closed value.
            return new LogicFilter(LogicFilterType.And, filterToShowOnlyDistributionListsWithProductType, filterToFilterOutClosedDistributionLists);
        }

        protected abstract IQueryFilter CreateFilterToShowOnlyDistributionListsWithProductType();
        protected abstract IQueryFilter CreateFilterToFilterOutClosedDistributionLists();
    }


    /// <summary>
    /// Variant for the Gw backend, which compares the type and status fields as plain strings.
    /// </summary>
    [HandlerForCommand("dorvalin.internal.delete_distribution_from_contact", Backend = Backend.Gw)]
    public class GwDeleteDistributionListFromContactCommandHandler : DeleteDistributionListFromContactCommandHandler
    {
        public GwDeleteDistributionListFromContactCommandHandler(IBackend backend, ICoreDataObjectSelector coreDataObjectSelector, IWindowManager windowManager,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IBackendDistributionListHandler backendDistributionListHandler) : base(backend, coreDataObjectSelector, windowManager,
                objectTypeDefinitionRepository, backendDistributionListHandler)
        {
        }

        protected override IQueryFilter CreateFilterToShowOnlyDistributionListsWithProductType()
        {
            // Keeps only lists whose Type field equals the backend handler's
            // NativeDistributionListType string.
            return new StringComparisonFilter(FieldNames.EmailDistributionList.Type, ComparisonOperator.Equal, this.BackendDistributionListHandler.NativeDistributionListType);
        }

        protected override IQueryFilter CreateFilterToFilterOutClosedDistributionLists()
        {
            // The last possible value of the Status field is taken as the closed state. If the
            // EmailDistributionList definition is not found, or the field has no possible values,
            // closedPossibleValue is null and the filter compares Status as not equal to null.
            IPossibleValue closedPossibleValue =
                ObjectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.EmailDistributionList, out var distributionListObjectTypeDefinition)
                    ? distributionListObjectTypeDefinition.Fields[FieldNames.EmailDistributionList.Status].PossibleValues.LastOrDefault()
                    : null;
            return new StringComparisonFilter(FieldNames.EmailDistributionList.Status, ComparisonOperator.NotEqual, closedPossibleValue?.GetDatabaseValue<string>());
        }
    }
}
