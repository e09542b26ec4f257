/*
 * Shows a widget's values as a list of groups and opens a table for the group the user picks.
 * ApplyContext builds a value evaluator from the definition, subscribes to its ValueChanged event
 * and loads once. Each later change reloads through RefreshItemsAsync, which cancels any pending
 * load and fetches the grouped values. On the main thread it then turns them into item view models
 * and reevaluates the visibility condition registered in Initialize. Selecting an item navigates
 * with the context item its value exports, and OnUnload tears down the items, the pending load and
 * the evaluator, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public class GroupedValuesListViewModel : WidgetViewModel<IGroupedValuesListDefinition>
    {
        /// <summary>
        /// Adapts the general grouped widget evaluator factory to the list-specific interface by
        /// asking it for a list evaluator.
        /// </summary>
        private class DefaultGroupedValuesListValueEvaluatorFactory : IGroupedValuesListValueEvaluatorFactory
        {
            private readonly IGroupedWidgetValueEvaluatorFactory _groupedWidgetValueEvaluatorFactory;

            public DefaultGroupedValuesListValueEvaluatorFactory(IGroupedWidgetValueEvaluatorFactory groupedWidgetValueEvaluatorFactory)
            {
                _groupedWidgetValueEvaluatorFactory = groupedWidgetValueEvaluatorFactory;
            }

            public IGroupedWidgetValueEvaluator Create(IContext context, ScriptContextProvider scriptContextProvider, IGroupedValuesListDefinition groupedValuesListDefinition)
            {
                return _groupedWidgetValueEvaluatorFactory.CreateListEvaluator(context, scriptContextProvider, groupedValuesListDefinition);
            }
        }

        private class DefaultGroupedValuesListItemsViewModelFactory : IGroupedValuesListItemsViewModelFactory
        {
            public IReadOnlyList<GroupedValuesListItemViewModel> Create(IReadOnlyList<Data.Evaluators.GroupedValue.IGroupedWidgetValue> groupedWidgetValues)
            {
                return groupedWidgetValues.Select(CreateItemViewModel).ToArray();
            }

            /// <summary>
            /// The group name becomes the item caption, which NavigateToItem later joins into the
            /// title of the opened form.
            /// </summary>
            private GroupedValuesListItemViewModel CreateItemViewModel(Data.Evaluators.GroupedValue.IGroupedWidgetValue groupedWidgetValue)
            {
                return new GroupedValuesListItemViewModel(groupedWidgetValue, groupedWidgetValue.GroupName, groupedWidgetValue.FormattedValue, groupedWidgetValue.Color, true, null, groupedWidgetValue.CanCreateItemsContextItem);
            }
        }
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IGroupedValuesListValueEvaluatorFactory _groupedValuesListValueEvaluatorFactory;
        private readonly IGroupedValuesListItemsViewModelFactory _itemsViewModelFactory;
		/// <summary>
		/// Set in Initialize; RefreshItemsAsync reaches it through ?. when reevaluating.
		/// </summary>
		private IConditionToken _visibilityConditionToken;
        private IValueEvaluator<IGroupedWidgetValues>? _valueEvaluator;
        /// <summary>
        /// Belongs to the most recent load only; each refresh cancels the previous source before
        /// creating its own, and OnUnload cancels and drops it.
        /// </summary>
        private System.Threading.CancellationTokenSource? _loadCancellationTokenSource;
        /// <summary>
        /// Null means nothing has been loaded yet or the evaluator returned null, which is not the
        /// same as an empty list: the visibility condition and NoDataAvailableMessageVisible both
        /// treat null as hidden.
        /// </summary>
        private IReadOnlyList<GroupedValuesListItemViewModel>? _items;

        public string Caption
        {
            get => Definition.Caption ?? string.Empty;
        }

        public IReadOnlyList<GroupedValuesListItemViewModel> Items
        {
            get => _items ?? Array.Empty<GroupedValuesListItemViewModel>();
            // The old items get OnUnload before the reference is replaced, so superseded item view
            // models are released before they are dropped.
            private set
            {
                UnloadItems();
                _items = value;

                OnPropertyChanged(nameof(NoDataAvailableMessageVisible));
                OnPropertyChanged(nameof(Items));
            }
        }

        public string NoDataAvailableMessage
        {
            get =>  Definition.EmptyListMessage ?? Strings.NoDataRecordsAvailableMessage;
        }

        public bool NoDataAvailableMessageVisible
        {
            get
            {
                // Only a loaded, empty list shows the message; before the first load _items is
                // null and the message stays hidden, even though Items then returns an empty
                // array.
                return _items != null && !_items.Any();
            }
        }

        public ICommand ItemSelected
        {
            get
            {
                // Each read of the property builds a new command instance that routes the selected
                // item to OnItemSelected.
                var command = new SimpleCommand<GroupedValuesListItemViewModel>(OnItemSelected);
                command.RepeatedExecutionDelayMSecs = 250;
                return command;
            }
        }

        public GroupedValuesListViewModel(IMainThreadDispatcher mainThreadDispatcher, IGroupedValuesListValueEvaluatorFactory groupedValuesListValueEvaluatorFactory, IGroupedValuesListItemsViewModelFactory itemsViewModelFactory)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _groupedValuesListValueEvaluatorFactory = groupedValuesListValueEvaluatorFactory;
            _itemsViewModelFactory = itemsViewModelFactory;
        }

        /// <summary>
        /// Supplies the default factories, wrapping the given grouped widget evaluator factory so
        /// that it creates list evaluators.
        /// </summary>
        public GroupedValuesListViewModel(IMainThreadDispatcher mainThreadDispatcher, IGroupedWidgetValueEvaluatorFactory groupedWidgetValueEvaluatorFactory)
            : this(mainThreadDispatcher, new DefaultGroupedValuesListValueEvaluatorFactory(groupedWidgetValueEvaluatorFactory), new DefaultGroupedValuesListItemsViewModelFactory())
        {
        }

        public override void Initialize()
        {
			base.Initialize();
            // Stays hidden until the first load; after that it shows if there are items, or if
            // AutoHide is DISABLED even when empty.
            _visibilityConditionToken = VisibilityAggregator.AddConditionFunc(() => _items != null && (_items.Any() || Definition.AutoHide == Model.Widget.Definition.Abstract.AutoHideMode.DISABLED), false);
        }

        public override async System.Threading.Tasks.Task ApplyContext(IContext context)
        {
            try
            {
                await base.ApplyContext(context);

                // The script context is read through a delegate, so it reflects whatever OwnerForm
                // holds when the evaluator asks, not what it held here.
                _valueEvaluator = _groupedValuesListValueEvaluatorFactory.Create(context, new ScriptContextProvider(() => OwnerForm?.ScriptContext), Definition);

                if (_valueEvaluator != null)
                {
                    // Subscribing before the first load lets changes raised during that load start
                    // another refresh; OnUnload removes this handler.
                    _valueEvaluator.ValueChanged += OnValueChanged;
                    await RefreshItemsAsync();
                }
            }
            catch (OperationCanceledException ) when (_valueEvaluator == null)
            {
                // Context belongs to canceled task.
            }
        }

        private void OnValueChanged(IValueEvaluator valueEvaluator)
        {
            // The returned task is not awaited here; overlapping refreshes are handled by the
            // token cancellation in RefreshItemsAsync.
            RefreshItemsAsync().Forget();
        }

        private async System.Threading.Tasks.Task RefreshItemsAsync()
        {
            try
            {
                if (_valueEvaluator == null)
                {
                    return;
                }
                // Every Start is paired with a Finish, either in the dispatched block or in a
                // catch below.
                OwnerForm?.ProgressTracker.Start();
                try
                {
                    // For example, two quick value changes start two loads, and the first load's
                    // token is cancelled as soon as the second begins.
                    _loadCancellationTokenSource?.Cancel();
                    _loadCancellationTokenSource = new System.Threading.CancellationTokenSource();
                    var values = await _valueEvaluator!.GetValueAsync(null, _loadCancellationTokenSource.Token);
                    // Items feed bindings and the visibility aggregator, so they are replaced on
                    // the main thread; Finish sits in a finally so the progress tracker is
                    // released even if creating the item view models throws.
                    _mainThreadDispatcher.Invoke(() =>
                    {
                        try
                        {
                            // A null result returns the list to the not-loaded state, which hides
                            // both the widget and the empty-list message.
                            Items = values != null ? _itemsViewModelFactory.Create(values) : null;
                            _visibilityConditionToken?.Reevaluate();
                        }
                        finally
                        {
                            OwnerForm?.ProgressTracker.Finish();
                        }
                    });
                }
                catch (OperationCanceledException)
                {
                    // A cancelled load, superseded by a newer refresh or by OnUnload, only
                    // releases its progress slot and is swallowed.
                    OwnerForm?.ProgressTracker.Finish();
                }
                catch
                {
                    // Any other failure also releases the tracker, then propagates to the caller.
                    OwnerForm?.ProgressTracker.Finish();
                    throw;
                }
            }
            catch (OperationCanceledException ) when (_valueEvaluator == null)
            {
                // Context belongs to canceled task.
            }
        }

        private void OnItemSelected(GroupedValuesListItemViewModel item)
        {
            NavigateToItem(item);
        }

        private void NavigateToItem(GroupedValuesListItemViewModel item)
        {
            // Selecting an item that has no value, or whose value creates no context item, does
            // nothing.
            var contextItemToExport = item.GroupedWidgetValue?.CreateItemsContextItem();
            if (contextItemToExport == null)
            {
                return;
            }

            // For example, widget caption "Sales" and group "North" give the title "Sales -
            // North"; with an empty widget caption the title is just "North".
            var caption = GetCaption(Caption, item.Caption);
            // Falls back to the fixed show-table intent when the definition's entry action is
            // missing or is not an IntentProperty.
            var intentProperty = (Definition.EntryAction as IntentProperty) ?? new IntentProperty("smartdesign.base.ShowTable");
            OwnerForm?.Navigate(intentProperty, new NavigationOptions(NavigationFlags.None)
                .WithExportedContext(context => context.ExportMain(contextItemToExport))
                .WithFormParameters(formParameters => formParameters.WithParameter(new TitleFormParameter(caption))));
        }

        private string GetCaption(string caption, string selectedGroup)
        {
            // Null or empty parts are dropped before joining, so no stray " - " separator appears.
            var captions = new[] { caption, selectedGroup }.Where(text => !string.IsNullOrEmpty(text));
            return string.Join(" - ", captions);
        }

        private void UnloadItems()
        {
            if (_items == null)
            {
                return;
            }

            foreach (var item in _items)
            {
                item.OnUnload();
            }
        }

        public override void OnUnload()
        {
            UnloadItems();
            // Signals any pending load to cancel and drops the source, so a later refresh starts
            // without one.
            _loadCancellationTokenSource?.Cancel();
            _loadCancellationTokenSource = null;
            if (_valueEvaluator != null)
            {
                // The handler is detached before the evaluator is unloaded so it cannot start
                // another refresh; clearing the field makes later RefreshItemsAsync calls return
                // at once.
                _valueEvaluator.ValueChanged -= OnValueChanged;
                _valueEvaluator.OnUnload();
                _valueEvaluator = null;
            }

            base.OnUnload();
        }
    }
}
