/*
 * ApplyContext loads the views under progress, materialises them and publishes them on the main
 * thread. ItemSelected feeds taps into OnItemSelected, which uses an async lock so that only one
 * selection runs at a time. It asks the subclass for the item to export and then acts on the type
 * of the definition's entry action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    /// <summary>
    /// A list of views (saved searches, map views): the subclass loads the views once a context is
    /// applied; tapping one builds the context item it exports and runs the list's entry action
    /// with it (an intent navigates with the item; a command runs on this widget's form).
    /// </summary>
    public abstract class ViewsListViewModelBase : WidgetViewModel<IViewsListDefinition>
    {
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly ICommandDefinitionRepository _commandDefinitionRepository;
        private readonly ICommandHandlerFactory _commandHandlerFactory;

        /// <summary>
        /// Shared by every command instance that ItemSelected returns. A tap that arrives while
        /// another selection is in progress is dropped, not queued.
        /// </summary>
        private readonly AsyncLock _itemSelectedLock = new AsyncLock();

        private IReadOnlyList<ViewsListItemViewModel> _views = Array.Empty<ViewsListItemViewModel>();

        public string Caption => Definition?.Caption;

        public IReadOnlyList<ViewsListItemViewModel> Views
        {
            get { return _views; }
            private set
            {
                _views = value;
                OnPropertyChanged(nameof(Views));
            }
        }

        public IAsyncCommand ItemSelected
        {
            // Each read of the property builds a new command. The 200 ms value is the command's
            // repeated-execution delay.
            get { return new AsyncCommand<ViewsListItemViewModel>(OnItemSelected) { RepeatedExecutionDelayMSecs = 200 }; }
        }

        protected ViewsListViewModelBase(IMainThreadDispatcher mainThreadDispatcher, ICommandDefinitionRepository commandDefinitionRepository, ICommandHandlerFactory commandHandlerFactory)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _commandDefinitionRepository = commandDefinitionRepository;
            _commandHandlerFactory = commandHandlerFactory;
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            IReadOnlyList<ViewsListItemViewModel> views = null;
            // ToList enumerates the loaded views here, before the dispatcher call, so Views
            // receives a finished list.
            await ExecuteWithProgressAsync(async () => views = (await LoadViewsAsync()).ToList());
            // If the lambda never assigned views, the list falls back to empty instead of null.
            _mainThreadDispatcher.Invoke(() => Views = views ?? Array.Empty<ViewsListItemViewModel>());
        }

        protected abstract Task<IEnumerable<ViewsListItemViewModel>> LoadViewsAsync();

        /// <summary>
        /// The context item a tap on the view hands on; null hands on nothing.
        /// </summary>
        protected abstract Task<IContextItem> CreateContextItemToExportAsync(ViewsListItemViewModel viewItemViewModel);

        private async Task OnItemSelected(ViewsListItemViewModel itemViewModel)
        {
            // A null item or a lock already held ends the call before the try block, so Release
            // runs only for a lock that this call took.
            if (itemViewModel == null || !await _itemSelectedLock.TryLock())
            {
                return;
            }

            try
            {
                var contextItem = await CreateContextItemToExportAsync(itemViewModel);
                if (contextItem == null)
                {
                    // The finally block still releases the lock on this early return.
                    return;
                }

                // An entry action that is neither an intent nor a command does nothing.
                if (Definition.EntryAction is IntentProperty intentProperty)
                {
                    OwnerForm?.Navigate(intentProperty, contextItem);
                }
                else if (Definition.EntryAction is CommandProperty commandProperty)
                {
                    try
                    {
                        // The catch below covers both the lookup and the execution.
                        var commandDefinition = _commandDefinitionRepository.GetCommandDefinition(commandProperty);
                        await ExecuteWithProgressAsync(() => _commandHandlerFactory.ExecuteOnceAsync(commandDefinition, new FormCommandExecutionContext(OwnerForm, this)));
                    }
                    catch (DefinitionNotFoundException)
                    {
                        // an entry command that is not defined does nothing
                    }
                }
            }
            finally
            {
                // Released on every path after the lock was taken, including exceptions other than
                // DefinitionNotFoundException.
                _itemSelectedLock.Release();
            }
        }
    }
}
