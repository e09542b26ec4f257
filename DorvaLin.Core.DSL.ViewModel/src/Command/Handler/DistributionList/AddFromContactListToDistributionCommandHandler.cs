/*
 * Base for commands that start from a contact and let the user pick an email distribution list to
 * connect it to, the reverse direction of the address-picking handler. Subclasses supply two
 * filters, and pickable lists must pass both. The command is disabled when run from a mass-data
 * context; otherwise the base handler's checks decide.
 */
using DorvaLin.Core.DSL.Model;
using VelreRa.Extensions;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Selector;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Services.DistributionLists;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.DistributionList
{
    public abstract class AddFromContactListToDistributionCommandHandler : ConnectDistributionListAndContactCommandHandlerBase
    {
        /// <summary>
        /// Stored for subclasses to use; this class never calls it.
        /// </summary>
        protected readonly IBackendDistributionListHandler BackendDistributionListHandler;
        protected abstract IQueryFilter CreateFilterToShowOnlyDistributionListsWithProductType();

        protected abstract IQueryFilter CreateFilterToFilterOutClosedDistributionLists();

        protected override ObjectTypeName RecordTypeNameToPick => ObjectTypeNames.EmailDistributionList;
        protected override ICoreDataObject DistributionList => PickedRecord;
        protected override ICoreDataObject Contact => SourceRecord;

        /// <summary>
        /// Expression-bodied, so every read asks the subclass for both filters again and builds a
        /// new combined filter.
        /// </summary>
        protected override IQueryFilter FilterForPickableRecords => CreateFilterForPickableRecords();

        private IQueryFilter CreateFilterForPickableRecords()
        {
            IQueryFilter filterToShowOnlyDistributionListsWithProductType = CreateFilterToShowOnlyDistributionListsWithProductType();
            IQueryFilter filterToFilterOutClosedDistributionLists = CreateFilterToFilterOutClosedDistributionLists();
            // And means a list is offered only if it matches the product type and is not closed.
            return new LogicFilter(LogicFilterType.And, filterToShowOnlyDistributionListsWithProductType, filterToFilterOutClosedDistributionLists);
        }

        protected AddFromContactListToDistributionCommandHandler(IBackend backend, ICoreDataObjectSelector coreDataObjectSelector,
            IWindowManager windowManager, IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IBackendDistributionListHandler backendDistributionListHandler)
            : base(backend, coreDataObjectSelector, windowManager, objectTypeDefinitionRepository)
        {
            BackendDistributionListHandler = backendDistributionListHandler;
        }

        public override CommandCanExecuteState CanExecute()
        {
            // Any mass-data context item as source disables the command before the base checks
            // run.
            if (ExecutionContext.TryGetSourceObject(out IMassDataContextItem massDataContextItem))
                return CommandCanExecuteState.NotExecutable;

            return base.CanExecute();
        }
    }
}
