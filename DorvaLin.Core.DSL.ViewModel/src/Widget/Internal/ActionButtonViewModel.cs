/*
 * Turns a set of action properties into a single button. Each command property is resolved to a
 * command handler, and the handlers that currently report the default can-execute state are
 * counted. With none, the button has no command. With one, it gets that handler's command and
 * icon. With several, it gets an overflow command that opens a popup list. SetActions builds the
 * handlers and computes this state, and Refresh and each subscribed handler's CanExecuteChanged
 * event recompute it. Replacing the handler set through the CommandHandlers property, or
 * unloading, detaches and unloads the old handlers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Widget.Command;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal
{
	public partial class ActionButtonViewModel : BaseViewModel
	{
		private readonly IPopupViewModelFactory _popupViewModelFactory;
		private readonly ICommandHandlerFactory _commandHandlerFactory;
		private readonly IWindowManager _windowManager;
		private readonly ICommandDefinitionRepository _commandDefinitionRepository;
		/// <summary>
		/// Icon shown until the first calculation replaces it; the no-action case later sets the
		/// icon to null, not back to this one.
		/// </summary>
		private readonly CrossImage _defaultIcon = new CrossImage ("command_new");

		/// <summary>
		/// Assigning here keeps event wiring in step with the list: old handlers are unsubscribed
		/// and unloaded before the new ones are subscribed, so handlers from an earlier SetActions
		/// call can no longer trigger recalculation.
		/// </summary>
		private IEnumerable<ICommandHandler> CommandHandlers
		{
			get
			{
				return _commandHandlers;
			}

			set
			{
				UnsubscribeCanExecute ();
				_commandHandlers = value;
				SubscribeCanExecute ();
			}
		}

		private IEnumerable<ICommandHandler> _commandHandlers;

		/// <summary>
		/// True exactly when a command is assigned; it has no setter of its own, so
		/// CalculateActions raises its change.
		/// </summary>
		public bool Visibility => ExecuteCommand != null;

		private ICrossImage _icon;

		public ICrossImage Icon
		{
			get
			{
				return _icon;
			}

			private set
			{
				_icon = value;
				OnPropertyChanged (nameof (Icon));
			}
		}

		private IAsyncCommand _executeCommand;

		public IAsyncCommand ExecuteCommand
		{
			get
			{
				return _executeCommand;
			}

			private set
			{
				_executeCommand = value;
				OnPropertyChanged (nameof (ExecuteCommand));
			}
		}

		public ActionButtonViewModel (
			IPopupViewModelFactory popupViewModelFactory,
			ICommandHandlerFactory commandHandlerFactory,
			IWindowManager windowManager,
			ICommandDefinitionRepository commandDefinitionRepository)
		{
			_popupViewModelFactory = popupViewModelFactory;
			_commandHandlerFactory = commandHandlerFactory;
			_windowManager = windowManager;
			_commandDefinitionRepository = commandDefinitionRepository;

			_icon = _defaultIcon;
		}

		/// <summary>
		/// A null or empty action list is ignored entirely, leaving any earlier handlers, command
		/// and icon in place.
		/// </summary>
		public virtual void SetActions (IEnumerable<ActionProperty> actions, FormCommandExecutionContext executionContext)
		{
			if (actions == null || !actions.Any ())
			{
				return;
			}

			CommandHandlers = CreateCommandHandlers (actions, executionContext);
			CalculateActions ();
		}

		public virtual void Refresh ()
		{
			CalculateActions ();
		}

		/// <summary>
		/// Only CommandProperty entries produce handlers; other ActionProperty kinds are dropped.
		/// ToList materialises the handlers once, so the same instances are subscribed, counted and
		/// later unsubscribed instead of being recreated on each enumeration.
		/// </summary>
		private IEnumerable<ICommandHandler> CreateCommandHandlers (IEnumerable<ActionProperty> actions, FormCommandExecutionContext executionContext)
		{
			return actions
				.Where (action => action is CommandProperty)
				.Cast<CommandProperty> ()
				.Select (commandProperty => CreateCommandHandler (commandProperty, executionContext))
				.ToList ();
		}

		private ICommandHandler CreateCommandHandler (CommandProperty commandProperty, FormCommandExecutionContext executionContext)
		{
			var commandDefinition = _commandDefinitionRepository.GetCommandDefinition (commandProperty);
			return _commandHandlerFactory.Create (commandDefinition, executionContext);
		}

		private void CalculateActions ()
		{
			// Before any handlers are set the current command and icon stay as they are, and no
			// visibility change is raised.
			if (CommandHandlers == null)
			{
				return;
			}

			// A null handler yields null from the conditional call, which never equals Default, so
			// null entries drop out along with handlers in any other state.
			var availableCommands = CommandHandlers
				.Where (commandHandler => commandHandler?.CanExecute () == CommandCanExecuteState.Default)
				.ToArray ();

			var commandCount = availableCommands.Length;
			// Example: with three handlers of which two report Default, the count is 2 and the
			// overflow popup path is taken; if one of them then changes state, its
			// CanExecuteChanged event brings the count to 1 and the button executes the remaining
			// handler directly.
			if (commandCount == 0)
			{
				RemoveAction ();
			}
			else if (commandCount == 1)
			{
				SetSingleAction (availableCommands.Single ());
			}
			else
			{
				SetMultipleActions (availableCommands);
			}

			OnPropertyChanged (nameof (Visibility));
		}

		private void RemoveAction ()
		{
			ExecuteCommand = null;
			Icon = null;
		}

		private void SetSingleAction (ICommandHandler commandHandler)
		{
			// The closure captures this handler instance; an empty definition icon falls back to a
			// fixed toolbar image, otherwise the name is mapped through IconNameRepository.
			ExecuteCommand = new AsyncCommand (() => commandHandler?.ExecuteAsync ());
			Icon = string.IsNullOrEmpty (commandHandler.Definition.Icon) ? new CrossImage ("edit_toolbar") : new CrossImage (IconNameRepository.MapIconName (commandHandler.Definition.Icon));
		}

		private void SetMultipleActions (IEnumerable<ICommandHandler> commandHandlers)
		{
			// The items wrap the handlers that were available at this calculation, so the popup
			// lists exactly those until the next recalculation.
			var commands = CreateActionCommandItems (commandHandlers);

			// The command completes with true right after asking the window manager to show the
			// popup; it does not wait for a choice from the list.
			ExecuteCommand = new AsyncCommand (() => {
				ShowCommandListPopUp (commands);
				return Task.FromResult<bool> (true);
			});
			Icon = new CrossImage ("menu_icon_overflow");
		}

		private static IEnumerable<ActionCommandItem> CreateActionCommandItems (IEnumerable<ICommandHandler> commandHandlers)
		{
			return commandHandlers.Select (commandHandler => new ActionCommandItem (commandHandler));
		}

		private void ShowCommandListPopUp (IEnumerable<ICommandItem> commands)
		{
			var commandListViewModel = CreateCommandList (commands);
			var popupViewModel = CreatePopup (commandListViewModel);

			_windowManager.ShowPopup (popupViewModel);
		}

		private CommandListViewModel CreateCommandList (IEnumerable<ICommandItem> commands)
		{
			var commandListViewModel = new CommandListViewModel ();
			commandListViewModel.SetCommands (commands);

			return commandListViewModel;
		}

		private void SubscribeCanExecute ()
		{
			if (_commandHandlers == null)
			{
				return;
			}

			foreach (var handler in _commandHandlers)
			{
				if (handler != null)
				{
					handler.CanExecuteChanged += OnCanExecuteChanged;
				}
			}
		}

		/// <summary>
		/// Besides detaching each handler this also unloads it, so a replaced handler list is shut
		/// down, not merely ignored.
		/// </summary>
		private void UnsubscribeCanExecute ()
		{
			if (_commandHandlers == null)
			{
				return;
			}

			foreach (var handler in _commandHandlers)
			{
				if (handler != null)
				{
					handler.CanExecuteChanged -= OnCanExecuteChanged;
					handler.Unload ();
				}
			}
		}

		private void OnCanExecuteChanged (object sender, System.EventArgs eventArgs)
		{
			CalculateActions ();
		}

		public override void OnUnload ()
		{
			base.OnUnload ();
			UnsubscribeCanExecute ();
		}
	}
}
