/*
 * Extends the mass data list with a size limit, an extended-list entry, an empty-list message and
 * an action button. LoadAsync sets the record limit on the context item before the base loads it.
 * When items arrive, OnBeforeSetItems lets ExtendedListUtils process the collection for the limit
 * and the extra entry, and OnAfterSetItems recomputes the empty-list message. After every context
 * change the action button receives the current actions, and unloading releases the button before
 * the base unhooks the item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.Action;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List.Custom
{
    /// <summary>
    /// An embedded custom list that shows at most GetMaxItemsShown() records, may append an entry
    /// that opens the full list, hides itself when empty if asked to, and carries an action button.
    /// </summary>
    public abstract class CustomMassDataListWithLimitViewModel<T> : CustomMassDataListWithMassDataItemsViewModel<T>, IMassDataListWithActionsViewModel
        where T : IListBaseDefinition, ICaptionedItemDefinition
    {
        /// <summary>
        /// Set by UpdateEmptyListMessage. When not null it takes precedence over the context item's
        /// own message in Message.
        /// </summary>
        private MassDataMessage _emptyListMessage;

        public CommandActionButtonViewModel ActionButton { get; private set; }

        public override MassDataMessage Message => _emptyListMessage ?? CustomMassDataContextItem?.Message;

        protected CustomMassDataListWithLimitViewModel(
            IMainThreadDispatcher mainThreadDispatcher,
            IDataObjectRepository dataObjectRepository,
            IImageProviders imageProviders,
            IFavorizingHandler favorizingHandler,
            ICommandDefinitionRepository commandDefinitionRepository,
            ICommandHandlerFactory commandHandlerFactory,
            IRadialMenuViewModelFactory radialMenuViewModelFactory,
            IWindowManager windowManager,
            CommandActionButtonViewModel actionButton)
            : base(mainThreadDispatcher, dataObjectRepository, imageProviders, favorizingHandler, commandDefinitionRepository,
                commandHandlerFactory, radialMenuViewModelFactory, windowManager)
        {
            // The button may be null, and every use goes through a null-conditional call.
            ActionButton = actionButton;
        }

        protected abstract ExtendedListEntryMode GetExtendedListEntryMode();

        protected abstract IntentProperty GetExtendedListEntryAction();

        protected abstract string GetExtendedListEntryCaption();

        protected abstract int GetMaxItemsShown();

        protected abstract bool GetHideWhenEmpty();

        protected abstract string GetEmptyListMessage();

        /// <summary>
        /// The actions of the action button: the definition's actions, in a new list that
        /// subclasses may extend.
        /// </summary>
        protected virtual IList<ActionProperty> GetActions()
        {
            IEnumerable<ActionProperty> actions = (Definition as IEmbeddedListDefinition)?.Actions;

            return new List<ActionProperty>(actions ?? Enumerable.Empty<ActionProperty>());
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            // Runs after base.ApplyContext, so the actions are bound once the new context item
            // exists and its load has been awaited. The execution context ties the commands to the
            // owner form and this widget.
            ActionButton?.SetActions(GetActions(), new FormCommandExecutionContext(OwnerForm, this));
        }

        protected override async Task LoadAsync()
        {
            // One record more than shown is loaded, so the list can tell whether there are more.
            ExtendedListUtils.SetDataObjectLimit(CustomMassDataContextItem, GetMaxItemsShown(), GetExtendedListEntryMode());

            await base.LoadAsync();
        }

        protected override void OnBeforeSetItems(ObservableCollection<MassDataListItemViewModel> value)
        {
            base.OnBeforeSetItems(value);

            // The callback is passed along so that the extended entry can open the full list
            // through ExtendedListButtonSelected.
            ExtendedListUtils.ProcessItemsForExtendedList(value, GetMaxItemsShown(), GetExtendedListEntryMode(),
                GetExtendedListEntryCaption(), OwnerForm?.PopupStyle, ExtendedListButtonSelected);
        }

        protected override void OnAfterSetItems()
        {
            base.OnAfterSetItems();

            // Recomputed after each items update, since both emptiness and the context item's
            // Loaded flag can change by then.
            UpdateEmptyListMessage();
        }

        protected override bool GetVisibleState()
        {
            // A null Items collection counts as empty. With hide-when-empty set and no items, the
            // list is hidden. With it unset, the list is visible whatever the count.
            return !GetHideWhenEmpty() || Items?.Any() == true;
        }

        private void ExtendedListButtonSelected()
        {
            // A cloneable item is cloned, so the full list does not change this list's limit.
            IContextItem contextItem = CustomMassDataContextItem is ICloneableContextItem itemToClone
                ? itemToClone.Clone()
                : CustomMassDataContextItem;

            // Navigates with the intent the subclass supplies, passing either the clone or the
            // list's own context item.
            OwnerForm.Navigate(GetExtendedListEntryAction(), contextItem);
        }

        private void UpdateEmptyListMessage()
        {
            string emptyListMessage = GetEmptyListMessage();
            bool isListEmpty = Items?.Any() != true;

            // Shown only for a loaded, empty list that stays visible and has a message defined.
            _emptyListMessage = isListEmpty && !GetHideWhenEmpty() && !string.IsNullOrWhiteSpace(emptyListMessage)
                && CustomMassDataContextItem != null && CustomMassDataContextItem.Loaded
                ? new MassDataMessage(MassDataMessageType.Plain, emptyListMessage)
                : null;

            // Raised on every call, even when the message did not change, so bindings re-read the
            // combined Message.
            OnPropertyChanged(nameof(Message));
        }

        public override void OnUnload()
        {
            // The button is unloaded and dropped before the base unloads, so later
            // null-conditional uses do nothing.
            ActionButton?.OnUnload();
            ActionButton = null;

            base.OnUnload();
        }
    }
}
