/*
 * Turns a form's action properties into a single action button. It builds a command handler for
 * each command-type action, subscribes to each handler's CanExecuteChanged, and recomputes which
 * handlers are executable. With none executable, Command and Icon are cleared and Visible turns
 * false. With one, the button runs that handler directly and shows its icon. With two or more, the
 * button opens a popup listing them. SetActions must run first; Refresh and handler events
 * recompute afterwards, and OnUnload detaches and unloads the handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget.Command;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.Action
{
    public partial class CommandActionButtonViewModel : BaseViewModel, IActionButtonViewModel
    {
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly ICommandHandlerFactory _commandHandlerFactory;
        
        private readonly IWindowManager _windowManager;
        private readonly ICommandDefinitionRepository _commandDefinitionRepository;
        private readonly IImageProviders _imageProviders;

        private IEnumerable<ICommandHandler> _commandHandlers;
        private ICrossImage _icon;
        private IAsyncCommand _command;

        /// <summary>
        /// Resource name of the icon used when two or more handlers are executable. It is read on
        /// every multi-action recompute, so a change takes effect at the next CalculateActions.
        /// </summary>
        internal string OverflowIconName { get; set; } = "menu_icon_overflow";
        /// <summary>
        /// Visible is derived from Command, so CalculateActions raises its change notification by
        /// hand after Command has been set.
        /// </summary>
        public bool Visible => Command != null;
        public ICrossImage Icon
        {
            get => _icon;
            private set
            {
                _icon = value;
                OnPropertyChanged();
            }
        }
        public IAsyncCommand Command
        {
            get => _command;
            private set
            {
                _command = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Shown from construction until handlers are first computed. A later zero-handler result
        /// sets Icon to null, not back to this image.
        /// </summary>
        private readonly ICrossImage _defaultIcon = CrossImage.FromResource("command_new");

        private IEnumerable<ICommandHandler> CommandHandlers
        {
            get => _commandHandlers;
            // Old handlers are detached and unloaded before the new set is stored and subscribed,
            // so replaced handlers no longer trigger recomputes.
            set
            {
                UnsubscribeCanExecute();
                _commandHandlers = value;
                SubscribeCanExecute();
            }
        }
        
        public CommandActionButtonViewModel(
            IPopupViewModelFactory popupViewModelFactory,
            ICommandHandlerFactory commandHandlerFactory,
            IWindowManager windowManager,
            ICommandDefinitionRepository commandDefinitionRepository,
            IImageProviders imageProviders)
        {
            _popupViewModelFactory = popupViewModelFactory;
            _commandHandlerFactory = commandHandlerFactory;
            _windowManager = windowManager;
            _commandDefinitionRepository = commandDefinitionRepository;
            _imageProviders = imageProviders;
            _icon = _defaultIcon;
        }

        public virtual void SetActions(IEnumerable<ActionProperty> actions, FormCommandExecutionContext executionContext)
        {
            // Null or empty input leaves the current handlers, command and icon untouched.
            if (actions == null || !actions.Any())
                return;
            
            CommandHandlers = CreateCommandHandlers(actions, executionContext);
            CalculateActions();
        }

        public virtual void Refresh() 
        {
            CalculateActions();
        }

        private IEnumerable<ICommandHandler> CreateCommandHandlers(IEnumerable<ActionProperty> actions, FormCommandExecutionContext executionContext)
        {
            // Actions that are not CommandProperty are dropped. ToList creates the handlers once:
            // a lazy sequence would call the factory again on every enumeration, and then the
            // handlers that are subscribed, checked and unloaded would be different instances.
            return actions
                   .Where(action => action is CommandProperty)
                   .Cast<CommandProperty>()
                   .Select(commandProperty => CreateCommandHandler(commandProperty, executionContext))
                   .ToList();
        }

        private ICommandHandler CreateCommandHandler(CommandProperty commandProperty, FormCommandExecutionContext executionContext)
        {
            var commandDefinition = _commandDefinitionRepository.GetCommandDefinition(commandProperty);
            return _commandHandlerFactory.Create(commandDefinition, executionContext);
        }

        /// <summary>
        /// Maps the executable count to the button state. For example, three handlers with one not
        /// executable leaves two, which gives the overflow popup. One gives a direct command, and
        /// zero clears Command and Icon so the button hides.
        /// </summary>
        private void CalculateActions()
        {
            // Before any handlers are set the button keeps its current command and icon.
            if (CommandHandlers == null)
                return;
            
            // Only handlers reporting Executable count; null handlers are skipped.
            var availableCommandHandlers = CommandHandlers.Where(commandHandler =>
                                               commandHandler?.CanExecute() == CommandCanExecuteState.Executable)
                                           .ToArray();

            var amountCommandActions = availableCommandHandlers.Length;

            switch (amountCommandActions)
            {
                case 0:
                    RemoveAction();
                    break;
                case 1:
                    SetSingleAction(availableCommandHandlers.Single());
                    break;
                default:
                    SetMultipleActions(availableCommandHandlers);
                    break;
            }

            OnPropertyChanged(nameof(Visible));
        }
        
        private void RemoveAction()
        {
            Command = null;
            Icon = null;
        }

        private void SetSingleAction(ICommandHandler commandHandler)
        {
            // The handler is captured, and each run calls its ExecuteAsync.
            // RepeatedExecutionDelayMSecs is 2000, as in SetMultipleActions.
            Command = new AsyncCommand(
                () => commandHandler?.ExecuteAsync())
            {
                RepeatedExecutionDelayMSecs = 2000
            };

            // A definition without an icon falls back to the command_edit resource.
            Icon = commandHandler.Definition.Icon != null
                ? _imageProviders.GetIconImage(commandHandler.Definition.Icon, IconImageOptions.Default)
                : CrossImage.FromResource("command_edit");
        }

        private void SetMultipleActions(IEnumerable<ICommandHandler> commandHandlers)
        {
            // The Select is not materialised, so new CommandActionListCommandItem objects are
            // built each time this sequence is enumerated.
            var commands = CreateActionCommandItems(commandHandlers);
            
            // The returned task completes as soon as ShowPopup returns; it does not track the
            // popup or which entry is chosen.
            Command = new AsyncCommand(() =>
            {
                ShowCommandListPopUp(commands);
                return Task.FromResult(true);
            })
            {
                RepeatedExecutionDelayMSecs = 2000
            };
            Icon = CrossImage.FromResource(OverflowIconName);
        }

        private IEnumerable<ICommandItem> CreateActionCommandItems(
            IEnumerable<ICommandHandler> commandHandlers)
        {
            return commandHandlers.Select(commandHandler => 
            new CommandActionListCommandItem(_imageProviders, commandHandler));
        }

        private void ShowCommandListPopUp(IEnumerable<ICommandItem> commands)
        {
            var commandList = CreateCommandList(commands);
            var popup = CreatePopup(commandList);

            _windowManager.ShowPopup(popup);
        }

        private PopupViewModel CreatePopup(CommandListViewModel commandListViewModel)
        {
            // Wraps the list in a popup whose only button is a close button.
            return _popupViewModelFactory.CreateFromWidget(commandListViewModel, null, null,
                new DialogPopupButton[] { new DialogPopupCloseButton() });
        }

        private CommandListViewModel CreateCommandList(IEnumerable<ICommandItem> commands)
        {
            return new CommandListViewModel(commands);
        }

        /// <summary>
        /// Null entries are skipped. Each other handler's CanExecuteChanged triggers a full
        /// recompute.
        /// </summary>
        private void SubscribeCanExecute()
        {
            if (_commandHandlers == null)
                return;

            foreach (var commandHandler in _commandHandlers)
            {
                if (commandHandler != null)
                    commandHandler.CanExecuteChanged += OnCanExecuteChanged;
            }
        }
        
        /// <summary>
        /// Besides detaching, this calls Unload on every non-null handler; both the CommandHandlers
        /// setter and OnUnload rely on that.
        /// </summary>
        private void UnsubscribeCanExecute()
        {
            if (_commandHandlers == null)
                return;

            foreach (var commandHandler in _commandHandlers)
            {
                if (commandHandler != null)
                {
                    commandHandler.CanExecuteChanged -= OnCanExecuteChanged;
                    commandHandler.Unload();
                }
            }
        }
        /// <summary>
        /// A change in any one handler re-evaluates all of them, so the button can move between the
        /// hidden, single and popup states.
        /// </summary>
        private void OnCanExecuteChanged(object sender, EventArgs eventArgs)
        {
            CalculateActions();
        }
        
        /// <summary>
        /// The base unload runs first; then the handlers are detached and unloaded.
        /// </summary>
        public override void OnUnload()
        {
            base.OnUnload();

            UnsubscribeCanExecute();
        }
    }
}
