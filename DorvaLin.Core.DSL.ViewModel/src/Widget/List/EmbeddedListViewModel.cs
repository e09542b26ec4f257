/*
 * Drives a list widget embedded in a form that shows at most a configured number of items, can add
 * a trailing entry that opens the full list, and hides itself or shows a message when empty.
 * ApplyContext runs the base logic, hands the configured actions to the action button and, for
 * context items with sections, subscribes to their section and caption events, which OnUnload
 * detaches again. Before loading, the context item's page size or data limit is set through
 * ExtendedListUtils. When items arrive, OnBeforeSetItems trims them and may append the entry, and
 * OnAfterSetItems then recomputes visibility and the empty-list message. The _reloading flag,
 * raised between SectionChanging and SectionChanged, keeps the widget visible while a section
 * switch is in progress.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.Action;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.RadialMenu;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public class EmbeddedListViewModel : MassDataListViewModel, IEmbeddedListViewModel
    {
        /// <summary>
        /// True between the context item's SectionChanging and SectionChanged events; while it is
        /// set, GetVisibleState returns true whatever the items are.
        /// </summary>
        private bool _reloading;
        /// <summary>
        /// Message for an empty, loaded list that is not auto-hidden; null otherwise, and then
        /// Message falls back to the base message.
        /// </summary>
        private MassDataMessage _emptyListMessage;

        public CommandActionButtonViewModel ActionButton { get; private set; }
        protected new IEmbeddedListDefinition Definition => (IEmbeddedListDefinition)BaseDefinition;

        public EmbeddedListViewModel( IMainThreadDispatcher mainThreadDispatcher,
            ICommandDefinitionRepository commandDefinitionRepository, ICommandHandlerFactory commandHandlerFactory,
            IImageProviders imageProviders, IFavorizingHandler favorizingHandler,
            IRadialMenuViewModelFactory radialMenuViewModelFactory, IWindowManager windowManager,
            CommandActionButtonViewModel actionButton )
            : base( mainThreadDispatcher, commandDefinitionRepository, commandHandlerFactory, imageProviders,
                favorizingHandler, radialMenuViewModelFactory, windowManager )
        {
            ActionButton = actionButton;
            // Starts hidden; OnAfterSetItems sets the real visibility once the first items have
            // been set.
            Visibility = false;
        }

        public override async Task ApplyContext( IContext context )
        {
            await base.ApplyContext( context );
            SetActions();

            // Only context items with sections get these handlers; OnUnload uses the same type
            // check to remove the same three handlers.
            if( ContextItem is IMassDataContextItemWithSections contextItemWithSections )
            {
                contextItemWithSections.SectionChanging += OnSectionChanging;
                contextItemWithSections.SectionChanged += OnSectionChanged;
                contextItemWithSections.CaptionChanged += OnSectionCaptionChanged;

                UpdateSectionCaption();
            }
        }

        private void OnSectionChanging( object sender, EventArgs e )
        {
            _reloading = true;
        }

        private void OnSectionChanged( object sender, EventArgs e )
        {
            _reloading = false;
        }

        private void OnSectionCaptionChanged( object sender, EventArgs e )
        {
            UpdateSectionCaption();
        }

        private void UpdateSectionCaption()
        {
            // The caption follows the context item only for sectioned lists; otherwise Caption is
            // left unchanged.
            if( !HasSections() )
                return;

            Caption = ContextItem?.Caption;
        }

        public override void OnShownAgain()
        {
            // Ensure the correct data object limit is used when the widget is shown
            base.OnShownAgain();
            SetDataObjectLimitInContextItem();
        }

        protected override async Task LoadAfterApplyingContextAsync()
        {
            // The limit has to be set before LoadAsync so the load already asks for MaxItemsShown
            // items, plus one unless the entry mode is Hide.
            SetDataObjectLimitInContextItem();
            await ContextItem.LoadAsync();
        }

        protected void SetDataObjectLimitInContextItem()
        {
            ExtendedListUtils.SetDataObjectLimit( ContextItem, Definition.MaxItemsShown,
                Definition.ExtendedListEntryMode );
        }

        protected override void OnBeforeSetItems( ObservableCollection<MassDataListItemViewModel> itemViewModels )
        {
            base.OnBeforeSetItems( itemViewModels );
            // Trims the items to MaxItemsShown and may append an entry whose command calls
            // ExtendedListButtonSelected; a non-null popup style on the owner form suppresses that
            // entry.
            ExtendedListUtils.ProcessItemsForExtendedList( itemViewModels, Definition.MaxItemsShown,
                Definition.ExtendedListEntryMode, Definition.ExtendedListEntryCaption, OwnerForm?.PopupStyle,
                ExtendedListButtonSelected );
        }

        /// <summary>
        /// Navigates the owner form to the configured extended-list target, passing a clone of the
        /// context item when it supports cloning, or the same context item otherwise.
        /// </summary>
        private void ExtendedListButtonSelected()
        {
            IntentProperty intentProperty = Definition.ExtendedListEntryAction;
            IContextItem contextItem;

            if( ContextItem is ICloneableContextItem itemToClone )
            {
                contextItem = itemToClone.Clone();

                // The clone always inherits the caption from the source context item (e.g. ForEach: "{{Name}}"),
                // so we set it manually to what is currently displayed in the embedded list.
                if( !string.IsNullOrEmpty( Caption ) && contextItem is MassDataContextItem masContextItem )
                    masContextItem.Caption = Caption;
            }
            else
            {
                contextItem = ContextItem;
            }

            OwnerForm.Navigate( intentProperty, contextItem );
        }

        protected override void OnAfterSetItems()
        {
            // Runs after each item update, so visibility and the empty message always reflect the
            // current Items.
            Visibility = GetVisibleState();
            UpdateEmptyListMessage();
        }

        private void SetActions()
        {
            // The execution context binds the actions to the owner form and this widget; with no
            // action button nothing is set.
            ActionButton?.SetActions( GetActions(),
                new FormCommandExecutionContext( OwnerForm, this ) );
        }

        /// <summary>
        /// Virtual so subclasses can supply a different action set than the definition's.
        /// </summary>
        protected virtual System.Collections.Generic.IEnumerable<ActionProperty> GetActions()
        {
            return Definition.Actions;
        }

        public override void OnUnload()
        {
            ActionButton?.OnUnload();
            // Cleared so later calls that use ActionButton with ?. do nothing after unloading.
            ActionButton = null;

            if( ContextItem is IMassDataContextItemWithSections contextItemWithSections )
            {
                contextItemWithSections.SectionChanging -= OnSectionChanging;
                contextItemWithSections.SectionChanged -= OnSectionChanged;
                contextItemWithSections.CaptionChanged -= OnSectionCaptionChanged;
            }

            base.OnUnload();
        }

        protected virtual bool GetVisibleState()
        {
            // Stays visible during a section switch even if the list is momentarily empty.
            if( _reloading )
                return true;

            // Example: an empty list without sections is hidden only when HiddenWhenEmpty is true;
            // any non-empty or sectioned list is visible.
            return HasSections() || ( !IsListEmpty || !HiddenWhenEmpty );
        }

        /// <summary>
        /// A null Items collection counts as empty.
        /// </summary>
        private bool IsListEmpty => !( Items?.Any() ?? false );

        /// <summary>
        /// Hides when empty either in ENABLED mode, or in INHERIT mode when HideWhenEmpty is
        /// also set.
        /// </summary>
        protected bool HiddenWhenEmpty => ( Definition.AutoHide == Model.Widget.Definition.Abstract.AutoHideMode.INHERIT && Definition.HideWhenEmpty )
            || Definition.AutoHide == Model.Widget.Definition.Abstract.AutoHideMode.ENABLED;

        public override MassDataMessage Message => _emptyListMessage ?? base.Message;

        private void UpdateEmptyListMessage()
        {
            TranslationProperty emptyListMessage = Definition?.EmptyListMessage;
            // Example: an empty list with a non-blank message and no auto-hide shows the message
            // only once the context item reports Loaded; before that the base message is used.
            bool showEmptyListMessage = IsListEmpty && !HiddenWhenEmpty
                && !string.IsNullOrWhiteSpace( emptyListMessage );

            _emptyListMessage = ContextItem != null && ContextItem.Loaded && showEmptyListMessage
                ? new MassDataMessage( MassDataMessageType.Plain, emptyListMessage )
                : null;

            // Raised on every update so bindings reread Message, which is computed from
            // _emptyListMessage.
            OnPropertyChanged( nameof( Message ) );
        }
    }

    /// <summary>
    /// Entry row appended by ExtendedListUtils; it passes the caption and command through, an empty
    /// description and a fixed true flag to the base list item.
    /// </summary>
    public class ExtendedListEntryItemViewModel : CustomListItemViewModel
    {
        public ExtendedListEntryItemViewModel( string caption, ICommand customCommand = null )
            : base( caption, "", null, customCommand, true )
        {
        }
    }
}
