/*
 * Shows the contacts of an email distribution list as an embedded, size-limited list inside a
 * form. ApplyContext stores the form's primary data object first, and
 * CreateCustomMassDataContextItem later points the injected contacts context item at it. The
 * actions offered depend on whether the email distribution list type is editable and on which
 * commands the definition lists. Display settings such as the extended entry, the item limit,
 * hide-when-empty and the empty message are read from the definition.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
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

namespace DorvaLin.Core.DSL.ViewModel.Widget.Distribution
{
    public class DistributionContactListViewModel : CustomMassDataListWithLimitViewModel<IDistributionContactListDefinition>, IEmbeddedListViewModel
    {
        public const string ADD_CONTACT_COMMAND_ID = "smartdesign.distribution.add_contacts_to_distribution";
        /// <summary>
        /// Never read from the definition; GetActions appends this command itself.
        /// </summary>
        public const string DELETE_CONTACT_COMMAND_ID = "dorvalin.internal.delete_contact_from_distribution";

        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private DataObjectContextItem _dataObjectContextItem;

        private readonly DistributionListContactsMassDataContextItem _contextItem;

        public IMassDataContextItem ContextItem => _contextItem;

        /// <summary>
        /// Hides the base Definition and casts BaseDefinition, so it throws if the base definition
        /// is of another type.
        /// </summary>
        internal new IDistributionContactListDefinition Definition => (IDistributionContactListDefinition) BaseDefinition;

        public DistributionContactListViewModel(
            IMainThreadDispatcher mainThreadDispatcher, 
            IDataObjectRepository dataObjectRepository, 
            IImageProviders imageProviders, 
            IFavorizingHandler favorizingHandler, 
            ICommandDefinitionRepository commandDefinitionRepository, 
            ICommandHandlerFactory commandHandlerFactory, 
            IRadialMenuViewModelFactory radialMenuViewModelFactory, 
            IWindowManager windowManager, 
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            DistributionListContactsMassDataContextItem contextItem,
            CommandActionButtonViewModel actionButton
        )
            : base(mainThreadDispatcher, dataObjectRepository, imageProviders, favorizingHandler, commandDefinitionRepository, commandHandlerFactory, radialMenuViewModelFactory, windowManager, actionButton)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;

            _contextItem = contextItem;
        }

        protected override void InitializeList()
        {
            base.InitializeList();

            // Only a list in edit mode (also while it is being created) tracks updates to email
            // distribution lists, so contacts added before the save are followed.
            if (Mode == Model.Form.FormState.Edit)
            {
                InitializeUpdateTracker(ObjectTypeNames.EmailDistributionList);
            }
        }

        public override async Task ApplyContext(IContext context)
        {
            // The TryGetPrimary result is ignored. The item is stored before the base call because
            // CreateCustomMassDataContextItem reads its DataObject.
            context.TryGetPrimary(out _dataObjectContextItem);

            await base.ApplyContext(context);
        }

        protected override IList<ActionProperty> GetActions()
        {
            // If the email distribution list type is unknown or not editable, the list offers no
            // actions at all.
            if (CanNotEdit())
            {
                return new List<ActionProperty>();
            }

            // Actions that are not a CommandProperty count as no match through the
            // null-conditional fallback to false. For example, [add-contacts, open] yields
            // [add-contacts, open, delete]. [open] is returned as it is.
            var hasAddContactsAction = Definition.Actions.FirstOrDefault(action => (action as CommandProperty)?.Id.Equals(ADD_CONTACT_COMMAND_ID) ?? false) != null;
            if (!hasAddContactsAction)
            {
                // This returns the definition's own list, not a copy.
                return Definition.Actions;
            }

            // A new list is built so that appending the delete command leaves Definition.Actions
            // unchanged.
            var list = new List<ActionProperty>();
            list.AddRange(Definition.Actions);
            list.Add(new CommandProperty(DELETE_CONTACT_COMMAND_ID));
            return list;
        }

        private bool CanNotEdit()
        {
            // True when no definition exists for the type, or when one exists but its CanEdit is
            // false.
            return !_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.EmailDistributionList, out var objectTypeDefinition) || !objectTypeDefinition.CanEdit;
        }

        protected override IMassDataContextItem CreateCustomMassDataContextItem()
        {
            // The shared context item is initialized with a fresh, empty definition on each call
            // before its source list is set.
            _contextItem.Initialize(new Model.Context.Item.MassDataContextItemDefinition());
            // Relies on ApplyContext having already stored the primary data object item.
            _contextItem.SetSourceDistributionList(_dataObjectContextItem.DataObject);
            return _contextItem;
        }

        /// <summary>
        /// Returns null when there is no context item or when the clone is not a
        /// DistributionListContactsMassDataContextItem.
        /// </summary>
        public virtual DistributionListContactsMassDataContextItem GetClonedMassDataContextItem() => _contextItem?.Clone() as DistributionListContactsMassDataContextItem;

        protected override ExtendedListEntryMode GetExtendedListEntryMode() => Definition.ExtendedListEntryMode;

        protected override IntentProperty GetExtendedListEntryAction() => Definition.ExtendedListEntryAction;

        protected override string GetExtendedListEntryCaption() => Definition.ExtendedListEntryCaption;

        protected override int GetMaxItemsShown() => Definition.MaxItemsShown;

        protected override bool GetHideWhenEmpty()
        {
            // In edit mode (also while creating) the list hides unless DISABLED is set; otherwise it
            // hides only for ENABLED. A new list therefore starts hidden by default when empty.
            return Mode == Model.Form.FormState.Edit ? Definition.AutoHide != Model.Widget.Definition.Abstract.AutoHideMode.DISABLED : Definition.AutoHide == Model.Widget.Definition.Abstract.AutoHideMode.ENABLED;
        }

        /// <summary>
        /// The null-conditional access gives a null message when no definition is set.
        /// </summary>
        protected override string GetEmptyListMessage() => Definition?.EmptyListMessage;

        public override async Task ReloadAsync()
        {
            await base.ReloadAsync();
            // After the base reload finishes, LoadAsync fetches the entries again.
            await LoadAsync();
        }

        protected override async Task OnItemSelected(MassDataListItemViewModel itemViewModel)
        {
            // Items that do not navigate forward are ignored on selection, and the base handling
            // is skipped.
            if (!itemViewModel.NavigatesForward)
            {
                return;
            }

            await base.OnItemSelected(itemViewModel);
        }
    }
}
