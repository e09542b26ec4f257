/*
 * Shows a paged list of records and reports each user selection through the SelectionChanged
 * event. When the owning form was opened by one particular intent, it adds a preselect scroll
 * handler that follows the selected record. Initialize installs that handler, and later steps read
 * it. ApplyContext runs the base context logic first. Next, when the context already holds a
 * selected record and the list defines an intent entry action, it navigates to that action. Last,
 * it tells the handler that the initial load is done. OnAfterSetItems and OnItemSelected keep the
 * handler pointed at the current selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Widget.List.Scrolling;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public class ListViewModel : PagingListViewModel, IListViewModel
    {
        /// <summary>
        /// Set only in Initialize and only for forms opened through the intent checked there.
        /// Otherwise it stays null, so every later use goes through ?. or a null check.
        /// </summary>
        private PreselectItemScrollHandler _preselectItemScrollHandler;

        public string SearchPlaceHolderText => Strings.TableSearchButtonCaption;

        public event EventHandler<MassDataListItemViewModel> SelectionChanged;

        public override bool KeepSelectionHighlighted => true;

        public ListViewModel(IMainThreadDispatcher mainThreadDispatcher, ICommandDefinitionRepository commandDefinitionRepository, ICommandHandlerFactory commandHandlerFactory,
            IImageProviders imageProviders, IFavorizingHandler favorizingHandler, IRadialMenuViewModelFactory radialMenuViewModelFactory, IWindowManager windowManager)
            : base(mainThreadDispatcher, commandDefinitionRepository, commandHandlerFactory, imageProviders, favorizingHandler, radialMenuViewModelFactory, windowManager)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            // Items is passed as a delegate, so the handler reads the list current at each call,
            // not the one present during Initialize.
            if (OwnerForm?.SourceIntent?.Id == "smartdesign.base.OpenRecordWithList")
            {
                _preselectItemScrollHandler = new PreselectItemScrollHandler(() => Items);

                // An existing scroll handler is not replaced. It is wrapped together with the
                // preselect handler so both keep working.
                if (ScrollHandler == null)
                {
                    ScrollHandler = _preselectItemScrollHandler;
                }
                else
                {
                    ScrollHandler = new CombiningScrollHandler(ScrollHandler, _preselectItemScrollHandler);
                }
            }
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            // Navigation happens only when a record is already selected in the context and the
            // definition is a list definition whose EntryAction is an IntentProperty.
            if (ContextItem?.SelectedDataObject != null && Definition is IListBaseDefinition { EntryAction: IntentProperty entryActionIntentProperty })
            {
                // These OpenRecordFormParameter entries are copied onto the target form, so its
                // open-record parameters carry over. A null owner form gives an empty sequence.
                var openRecordFormParameters = OwnerForm?.Parameters.GetParameters<OpenRecordFormParameter>() ?? Enumerable.Empty<OpenRecordFormParameter>();

                OwnerForm?.Navigate(entryActionIntentProperty, new NavigationOptions(NavigationFlags.None).WithExportedContext(exportedContext =>
                    {
                        exportedContext.ExportMain(ContextItem);
                    }).WithFormParameters(
                    formParameters =>
                    {
                        foreach (var openRecordFormParameter in openRecordFormParameters)
                        {
                            formParameters.WithParameter(openRecordFormParameter);
                        }
                    }));
            }

            // Runs after any navigation and whether or not an entry action fired, so the handler
            // always learns that the first load has finished.
            _preselectItemScrollHandler?.OnInitialLoadingDone();
        }

        protected override async Task LoadAfterApplyingContextAsync()
        {
            await base.LoadAfterApplyingContextAsync();

            var contextItemPageSize = ContextItemPageSize;
            // A reload is needed when the context item has no mass data yet. It is also needed
            // when its page size is set but below DEFAULT_PAGE_SIZE; that size is first raised to
            // DEFAULT_PAGE_SIZE.
            var reloadNeeded = ContextItem.MassData == null;
            if (contextItemPageSize != null && contextItemPageSize < DEFAULT_PAGE_SIZE)
            {
                ContextItemPageSize = DEFAULT_PAGE_SIZE;
                reloadNeeded = true;
            }

            if (!reloadNeeded)
            {
                return;
            }

            if (ContextItem.MassData != null) //MassData can be null in DirectList
            {
                RefreshItemsFromContext(); //Use data from the context (in case it was changed meanwhile)
            }

            await ContextItem.LoadAsync(); //Load current page size
        }

        protected override void OnAfterSetItems()
        {
            base.OnAfterSetItems();

            var selectedCoreDataObject = ContextItem?.SelectedDataObject;
            if (selectedCoreDataObject != null && _preselectItemScrollHandler != null)
            {
                // Matching by GGUID finds the row for the selected record. If that record is not
                // among the loaded items, the result is null and is still passed to the handler.
                var itemViewModel = Items?.FirstOrDefault(item => item.Object.GGUID == selectedCoreDataObject.GGUID);
                _preselectItemScrollHandler.SetSelectedItem(itemViewModel);
            }
        }

        protected override async Task OnItemSelected(MassDataListItemViewModel itemViewModel)
        {
            await base.OnItemSelected(itemViewModel);

            // Subscribers are notified after the base handling. The preselect handler then tracks
            // the user's new choice.
            InvokeSelectionChanged(itemViewModel);
            _preselectItemScrollHandler?.SetSelectedItem(itemViewModel);
        }

        protected void InvokeSelectionChanged(MassDataListItemViewModel itemViewModel)
        {
            SelectionChanged?.Invoke(this, itemViewModel);
        }
    }
}
