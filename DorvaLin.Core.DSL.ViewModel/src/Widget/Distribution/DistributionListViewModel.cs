/*
 * Shows an embedded list of e-mail distribution lists for the address that is the primary data
 * object of the applied context. ApplyContext stores that primary item, and
 * CreateCustomMassDataContextItem then sets up the injected DistributionListMassDataContextItem
 * with a newest-first query and points it at that address. The extended entry, item limit,
 * auto-hide and empty-message settings are read from the list definition. Add and delete commands
 * appear only when the EmailDistributionList object type can be found and is editable. A reload
 * runs the base reload and then loads the list again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Distribution;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.Action;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.DSL.ViewModel.Widget.List.Custom;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Distribution
{
    public class DistributionListViewModel : CustomMassDataListWithLimitViewModel<IDistributionListDefinition>, IEmbeddedListViewModel
    {
        public const string ADD_DISTRIBUTION_LIST_COMMAND_ID = "smartdesign.distribution.add_from_contact_list_to_distribution";
        public const string DELETE_DISTRIBUTION_LIST_COMMAND_ID = "dorvalin.internal.delete_distribution_from_contact";

        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        /// <summary>
        /// Exposes the same injected item that CreateCustomMassDataContextItem configures and
        /// returns.
        /// </summary>
        public IMassDataContextItem ContextItem { get { return _contextItem; } }

        /// <summary>
        /// Set by ApplyContext; CreateCustomMassDataContextItem reads its DataObject, so a context
        /// must have been applied before the item is created.
        /// </summary>
        private DataObjectContextItem _dataObjectContextItem;

        private readonly DistributionListMassDataContextItem _contextItem;

        public DistributionListViewModel(IMainThreadDispatcher mainThreadDispatcher, IDataObjectRepository dataObjectRepository, IImageProviders imageProviders, IFavorizingHandler favorizingHandler, ICommandDefinitionRepository commandDefinitionRepository, ICommandHandlerFactory commandHandlerFactory, IRadialMenuViewModelFactory radialMenuViewModelFactory, IWindowManager windowManager, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, DistributionListMassDataContextItem contextItem, CommandActionButtonViewModel actionButton) : base(mainThreadDispatcher, dataObjectRepository, imageProviders, favorizingHandler, commandDefinitionRepository, commandHandlerFactory, radialMenuViewModelFactory, windowManager, actionButton)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _contextItem = contextItem;
        }

        /// <summary>
        /// The list never offers an action button of its own.
        /// </summary>
        public override bool HasAction => false;

        public async override Task ApplyContext(IContext context)
        {
            // The return value is ignored; the field simply takes whatever the out parameter
            // yields.
            context.TryGetPrimary(out _dataObjectContextItem);
            await base.ApplyContext(context);
        }

        protected override IMassDataContextItem CreateCustomMassDataContextItem()
        {
            // The query has no filter and sorts by insert timestamp descending, so the most
            // recently added links come first.
            var massDataContextItemDefinition = new MassDataContextItemDefinition
            {
                Query = new ContextItemQueryDefinition(null, new[] { new QueryOrdering { Field = FieldNames.InsertTimestamp, Direction = SortOrderDirection.Descending } }, null)
            };

            _contextItem.Initialize(massDataContextItemDefinition);
            // After Initialize, binds the item to the address whose distribution lists are shown.
            _contextItem.SetSourceAddress(_dataObjectContextItem.DataObject);

            return _contextItem;
        }


        /// <summary>
        /// Returns a copy of the item, so callers can adjust it without changing this list's own
        /// item; the result is null if Clone yields a different type.
        /// </summary>
        public virtual DistributionListMassDataContextItem GetClonedMassDataContextItem()
        {
            return _contextItem?.Clone() as DistributionListMassDataContextItem;
        }

        protected override ExtendedListEntryMode GetExtendedListEntryMode()
        {
            return Definition.ExtendedListEntryMode;
        }

        protected override IntentProperty GetExtendedListEntryAction()
        {
            return Definition.ExtendedListEntryAction;
        }

        protected override string GetExtendedListEntryCaption()
        {
            return Definition.ExtendedListEntryCaption;
        }

        protected override int GetMaxItemsShown()
        {
            return Definition.MaxItemsShown;
        }

        protected override bool GetHideWhenEmpty()
        {
            // In edit mode the list hides when empty unless AutoHide is DISABLED; otherwise it hides
            // only when AutoHide is ENABLED.
            if (OwnerForm.Mode == FormState.Edit)
                return Definition.AutoHide != AutoHideMode.DISABLED;

            return Definition.AutoHide == AutoHideMode.ENABLED;
        }

        protected override string GetEmptyListMessage()
        {
            // Null-conditional, so a missing definition gives a null message instead of an
            // exception.
            return Definition?.EmptyListMessage;
        }

        protected override IList<ActionProperty> GetActions()
        {
            // When distribution lists cannot be edited, the result is an empty list, which drops
            // the base actions as well as add and delete.
            if (CanNotEditDistributionList())
                return new List<ActionProperty>();

            var actions = base.GetActions();
            actions.Add(new CommandProperty(ADD_DISTRIBUTION_LIST_COMMAND_ID));
            actions.Add(new CommandProperty(DELETE_DISTRIBUTION_LIST_COMMAND_ID));

            return actions;
        }

        private bool CanNotEditDistributionList()
        {
            IObjectTypeDefinition definition;
            // True when the EmailDistributionList type definition is not found or exists but has
            // CanEdit false; the lookup is checked first, so definition is only read when it was
            // found.
            return !_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.EmailDistributionList, out definition) || !definition.CanEdit;
        }

        public async override Task ReloadAsync()
        {
            // Runs the base reload first, then a fresh LoadAsync, so the list is fetched again
            // after the base class has finished its reload.
            await base.ReloadAsync();
            await LoadAsync();
        }
    }
}
