/*
 * Shows a popup listing commands, waits for the user to pick one or close it, then runs the picked
 * command and returns its result. ShowAsync wraps the nested list view model in a popup; while
 * loading, that list view model calls back into CreateCommandViewModels with its owner form.
 * CreateCommandViewModels builds command view models either from command ids through the widget
 * factory or from handlers through the app construct factory. A pick and a close both complete one
 * TaskCompletionSource, so whichever comes first decides the outcome, and the popup is unloaded
 * before the chosen command runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Command;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;

namespace DorvaLin.Core.DSL.ViewModel.Layout.Popup.CommandLists
{
    public class CommandListPopup : ICommandListPopup
    {
        private readonly IWidgetViewModelFactory _widgetViewModelFactory;
        private readonly IAppConstructFactory _appConstructFactory;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IWindowManager _windowManager;
        /// <summary>
        /// Only one of _commandIds and _commandHandlers is set, by the public constructor that was
        /// called; the other stays null.
        /// </summary>
        private readonly IEnumerable<string> _commandIds;
        private readonly IEnumerable<ICommandHandler> _commandHandlers;
        private readonly string _caption;

        public CommandListPopup(IWidgetViewModelFactory widgetViewModelFactory, IAppConstructFactory appConstructFactory,
            IPopupViewModelFactory popupViewModelFactory, IWindowManager windowManager, IEnumerable<string> commandIds, string caption)
            : this(widgetViewModelFactory, appConstructFactory, popupViewModelFactory, windowManager, caption)
        {
            _commandIds = commandIds;
        }

        public CommandListPopup(IWidgetViewModelFactory widgetViewModelFactory, IAppConstructFactory appConstructFactory,
            IPopupViewModelFactory popupViewModelFactory, IWindowManager windowManager, IEnumerable<ICommandHandler> commandHandlers, string caption)
            : this(widgetViewModelFactory, appConstructFactory, popupViewModelFactory, windowManager, caption)
        {
            _commandHandlers = commandHandlers;
        }

        /// <summary>
        /// Shared setup for both public constructors; it leaves both command sources null until the
        /// calling constructor sets one.
        /// </summary>
        private CommandListPopup(IWidgetViewModelFactory widgetViewModelFactory, IAppConstructFactory appConstructFactory,
            IPopupViewModelFactory popupViewModelFactory, IWindowManager windowManager, string caption)
        {
            _widgetViewModelFactory = widgetViewModelFactory;
            _appConstructFactory = appConstructFactory;
            _popupViewModelFactory = popupViewModelFactory;
            _windowManager = windowManager;
            _caption = caption;
        }

        public async Task<CommandResult> ShowAsync()
        {
            // TrySetResult is used on both paths, so only the first signal counts and a close
            // after a pick is ignored.
            var commandSelectionSource = new TaskCompletionSource<ICommandViewModel>();

            var commandListViewModel = new CommandPopupListViewModel(CreateCommandViewModels, commandViewModel =>
            {
                // commandViewModel can be null when the picked item is not found in the list, and
                // ShowAsync then returns Failure, just as it does for a close.
                commandSelectionSource.TrySetResult(commandViewModel);
            });
            // No dialog buttons are passed, so the only ways out are picking a command or closing
            // the popup.
            var popupViewModel = _popupViewModelFactory.CreateFromWidget(commandListViewModel, null, _caption, Array.Empty<DialogPopupButton>());

            // The handler is attached before ShowPopup, so it is already in place when the popup
            // is shown and can be closed.
            popupViewModel.OnClosed += closedPopupViewModel =>
            {
                // A close with no prior pick yields null, which ShowAsync turns into
                // CommandResult.Failure.
                commandSelectionSource.TrySetResult(null);
            };

            _windowManager.ShowPopup(popupViewModel);

            // Suspends until the user picks a command or closes the popup.
            var viewModel = await commandSelectionSource.Task;

            // get rid of popup to ensure that context is cleared as well as other resources
            popupViewModel.OnUnload();

            // The command runs only after the popup has been unloaded, and its result becomes the
            // result of ShowAsync.
            return viewModel == null 
                ? CommandResult.Failure 
                : await viewModel.ExecuteAsync();
        }

        /// <summary>
        /// Ids take precedence over handlers, and with neither source an empty array is returned.
        /// ToArray runs the lazy iterator once, so each widget is created exactly once.
        /// </summary>
        private IReadOnlyList<ICommandViewModel> CreateCommandViewModels(IFormViewModel formViewModel)
        {
            if (_commandIds != null)
            {
                return CreateCommandViewModelsFromIds(formViewModel).ToArray();
            }

            if (_commandHandlers != null)
            {
                return CreateCommandViewModelsFromHandlers(formViewModel).ToArray();
            }

            return new ICommandViewModel[0];
        }

        /// <summary>
        /// Each id becomes a toolbar button definition that the widget factory turns into a view
        /// model. Results that are not ICommandViewModel are unloaded and dropped, so three ids can
        /// yield fewer than three commands.
        /// </summary>
        private IEnumerable<ICommandViewModel> CreateCommandViewModelsFromIds(IFormViewModel formViewModel)
        {
            foreach (var commandId in _commandIds)
            {
                var definition = new ToolbarCommandButtonDefinition
                {
                    Command = new CommandProperty(commandId)
                };

                var widgetViewModel = _widgetViewModelFactory.CreateWidgetViewModel(definition, formViewModel);
                var viewModel = widgetViewModel as ICommandViewModel;

                if (viewModel != null)
                {
                    yield return viewModel;
                }
                else
                {
                    widgetViewModel?.OnUnload();
                }
            }
        }

        private IEnumerable<ICommandViewModel> CreateCommandViewModelsFromHandlers(IFormViewModel formViewModel)
        {
            foreach (var commandHandler in _commandHandlers)
            {
                // Unlike the id path, here the view model is created from the handler first and
                // initialized afterwards. A result that is not a command is unloaded without ever
                // being initialized.
                var widgetViewModel = _appConstructFactory.Create<WidgetViewModel, ToolbarCommandButtonViewModel, ICommandHandler>(commandHandler);
                var viewModel = widgetViewModel as ICommandViewModel;

                if (viewModel != null)
                {
                    widgetViewModel.Initialize(new ToolbarCommandButtonDefinition
                    {
                        Command = new CommandProperty(commandHandler?.Definition.Id)
                    }, formViewModel);

                    yield return viewModel;
                }
                else
                {
                    widgetViewModel?.OnUnload();
                }
            }
        }

        /// <summary>
        /// The list shown inside the popup. It reports a pick through the callback it was given
        /// rather than running the command itself.
        /// </summary>
        [UseAssociatedViewForAllSubclassesOf(typeof(ICommandListViewModel))]
        public class CommandPopupListViewModel : WidgetViewModel, ICommandListViewModel
        {
            private readonly CommandPopupListCommandsFactory _commandsFactory;
            private readonly Action<ICommandViewModel> _commandSelectedAction;
            private IReadOnlyList<ICommandViewModel> _commandViewModels;

            /// <summary>
            /// Starts as an empty list, so a view bound before ApplyContext sees no items instead
            /// of null.
            /// </summary>
            private IReadOnlyList<ICommandItem> _commands = new ICommandItem[0];

            /// <inheritdoc />
            public bool IconsVisible => true;

            public IReadOnlyList<ICommandItem> Commands
            {
                get { return _commands; }
                private set
                {
                    _commands = value;
                    // Each update assigns a new list and raises the change, so bound views rebuild
                    // their items.
                    OnPropertyChanged(nameof(Commands));
                }
            }

            /// <summary>
            /// Each read of this property returns a new AsyncCommand wrapping the same handler.
            /// </summary>
            public IAsyncCommand CommandSelectedCommand => new AsyncCommand<ICommandItem>(OnCommandSelectedAsync);
            
            public CommandPopupListViewModel(CommandPopupListCommandsFactory commandsFactory, Action<ICommandViewModel> commandSelectedAction)
            {
                _commandsFactory = commandsFactory;
                _commandSelectedAction = commandSelectedAction;
            }

            /// <summary>
            /// The command view models are built here rather than in the constructor because the
            /// factory takes OwnerForm. They are then loaded concurrently with the same context.
            /// </summary>
            public override async Task LoadInitialAsync(IContext context)
            {
                await base.LoadInitialAsync(context);
                _commandViewModels = _commandsFactory(OwnerForm);
                await Task.WhenAll(_commandViewModels.Select(commandViewModel => commandViewModel.LoadInitialAsync(context)));
            }

            /// <summary>
            /// Context is applied to each command in turn. Visibility subscriptions are added
            /// afterwards, and the visible list is then rebuilt once.
            /// </summary>
            public override async Task ApplyContext(IContext context)
            {
                await base.ApplyContext(context);
                foreach (var commandViewModel in _commandViewModels)
                {
                    await commandViewModel.ApplyContext(context);
                    commandViewModel.VisibilityChanged += OnCommandVisibilityChanged;
                }
                UpdateCommands();
            }

            private void OnCommandVisibilityChanged(object sender, VisibilityChangedArgs eventArgs)
            {
                UpdateCommands();
            }

            private void UpdateCommands()
            {
                // Only items that implement ICommandItem and are currently visible are shown.
                var commandItems = _commandViewModels.OfType<ICommandItem>().Where(item => item.Visibility);
                Commands = new List<ICommandItem>(commandItems);
            }

            private Task OnCommandSelectedAsync(ICommandItem commandItem)
            {
                // Matches the picked item by reference among the loaded view models and yields
                // null if it is not one of them.
                var commandViewModel = _commandViewModels.FirstOrDefault(viewModel => viewModel == commandItem);
                _commandSelectedAction(commandViewModel);
                return Task.CompletedTask;
            }

            public override void OnUnload()
            {
                // Each command is unsubscribed before it is unloaded, so an unloaded command
                // cannot trigger UpdateCommands.
                foreach (var commandViewModel in _commandViewModels)
                {
                    commandViewModel.VisibilityChanged -= OnCommandVisibilityChanged;
                    commandViewModel.OnUnload();
                }
                _commandViewModels = null;

                base.OnUnload();
            }
        }
        
        /// <summary>
        /// Builds the popup's command view models for the given form. ShowAsync supplies
        /// CreateCommandViewModels.
        /// </summary>
        public delegate IReadOnlyList<ICommandViewModel> CommandPopupListCommandsFactory(IFormViewModel formViewModel);
    }
}
