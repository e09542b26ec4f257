/*
 * Shows an embedded list of the contact persons that belong to the address that is the primary
 * data object of the applied context. ApplyContext records that address's GGUID before the base
 * class processes the context. LoadAfterApplyingContextAsync then narrows the mass-data query to
 * records whose PRIMARYORGANISATION equals that GGUID, sorted by NAME, before the base load runs.
 * The list offers one action, a "new" command.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.Action;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.ContactPersonList
{
    public sealed class ContactPersonsListViewModel : EmbeddedListViewModel
    {
        /// <summary>
        /// Command id of the single action returned by GetActions, shown with the platform's "new"
        /// icon.
        /// </summary>
        private const string NEW_RECORD_COMMAND_ID = "smartdesign.address.new_contact_person";

        /// <summary>
        /// GGUID of the context's primary data object, used as the PRIMARYORGANISATION filter
        /// value; it is only assigned when the context has a primary DataObjectContextItem,
        /// otherwise it keeps its earlier value.
        /// </summary>
        private GUID _parentAddressGuid;


        public ContactPersonsListViewModel(IMainThreadDispatcher mainThreadDispatcher, ICommandHandlerFactory commandHandlerFactory, ICommandDefinitionRepository commandDefinitionRepository, IImageProviders imageProviders, IFavorizingHandler favorizingHandler, IRadialMenuViewModelFactory radialMenuViewModelFactory, IWindowManager windowManager, CommandActionButtonViewModel actionButton) : base(mainThreadDispatcher, commandDefinitionRepository, commandHandlerFactory, imageProviders, favorizingHandler, radialMenuViewModelFactory, windowManager, actionButton)
        {
        }

        public async override Task ApplyContext(IContext context)
        {
            DataObjectContextItem dataObjectContextItem;
            if (context.TryGetPrimary(out dataObjectContextItem))
            {
                // Stored before base.ApplyContext runs, so the value is in place by the time the
                // base class works with the context.
                _parentAddressGuid = dataObjectContextItem.DataObject?.GGUID;
            }

            await base.ApplyContext(context);
        }

        protected override IEnumerable<ActionProperty> GetActions()
        {
            return new[]
            {
                new CommandProperty(NEW_RECORD_COMMAND_ID, null, CrossCraftyCommandIcons.GetPlatformIcon("new"))
            };
        }

        protected override async Task LoadAfterApplyingContextAsync()
        {
            // Only context items that carry a query get the organisation filter; any other item is
            // loaded by the base class unchanged.
            var queryItem = ContextItem as IMassDataContextItemWithQuery;
            if (queryItem != null)
            {
                var query = new Query {Filter = new GuidComparisonFilter("PRIMARYORGANISATION", ComparisonOperator.Equal, _parentAddressGuid)};
                // Gives the new query a default order, NAME ascending, when it has none of its
                // own.
                if (query.OrderBy == null)
                {
                    query.OrderBy = new[]
                    {
                        new QueryOrdering
                        {
                            Field = new FieldName("NAME"),
                            Direction = SortOrderDirection.Ascending
                        }
                    };
                }

                // Merges the organisation filter and name ordering into the item's existing query
                // through Override, so settings already on that query are combined with the new
                // ones rather than simply discarded.
                queryItem.Query = query.Override(queryItem.Query);

            }

            await base.LoadAfterApplyingContextAsync();
        }
    }
}
