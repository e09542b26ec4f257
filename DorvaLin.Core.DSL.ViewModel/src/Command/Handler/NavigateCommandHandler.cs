/*
 * Carries out the generic navigate command by resolving an intent id from the parameters and
 * navigating to it with a context item exported as the main context. The id is taken from
 * NavigationIntent, falling back to NavigationIntentId. The context item comes from the execution
 * source object, which is tested against several types in a fixed order. A bare core data object
 * accessor is first loaded asynchronously and wrapped in a new data object context item.
 * ExecuteAsync reports Success whenever an id exists, whichever branch runs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
	[HandlerForCommand(CommandIds.Base.Navigate)]
	public class NavigateCommandHandler : CommandHandler<NavigateCommandParameters>
	{
		private readonly IContextItemFactory _contextItemFactory;
		private readonly INavigationService _navigationService;
		private readonly IDataObjectRepository _dataObjectRepository;

		public NavigateCommandHandler(IContextItemFactory contextItemFactory, INavigationService navigationService, IDataObjectRepository dataObjectRepository)
		{
			_contextItemFactory = contextItemFactory;
			_navigationService = navigationService;
			_dataObjectRepository = dataObjectRepository;
		}

		public override CommandCanExecuteState CanExecute()
		{
			return string.IsNullOrEmpty(GetNavigationIntentId()) ? CommandCanExecuteState.NotExecutable : CommandCanExecuteState.Executable;
		}

		public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
		{
			string navigationIntentId = GetNavigationIntentId();
			if (string.IsNullOrEmpty(navigationIntentId))
			{
				return CommandResult.Failure;
			}

			await NavigateAsync(navigationIntentId).ConfigureAwait(false);

			return CommandResult.Success;
		}

		private string GetNavigationIntentId()
		{
			// Example: NavigationIntent "" and NavigationIntentId "x" yield "x". If both are empty
			// or Parameters is null, the result is null or empty, so CanExecute is NotExecutable
			// and ExecuteAsync fails.
			string navigationIntentId = Parameters?.NavigationIntent;
			if (string.IsNullOrEmpty(navigationIntentId))
			{
				navigationIntentId = Parameters?.NavigationIntentId;
			}

			return navigationIntentId;
		}

		private async Task NavigateAsync(string navigationIntentId)
		{
			// The first matching source type wins: viewer view model, then mass data item, then
			// item with data object, then data object accessor. Reordering changes which item is
			// exported.
			if (ExecutionContext.TryGetSourceObject<IMassDataContextItemViewerViewModel>(out var massDataContextItemViewerViewModel))
			{
				NavigateToContextItem(navigationIntentId, massDataContextItemViewerViewModel.ContextItem);
				return;
			}
			if (ExecutionContext.TryGetSourceObject<IMassDataContextItem>(out var massDataContextItem))
			{
				NavigateToContextItem(navigationIntentId, massDataContextItem);
				return;
			}
			if (ExecutionContext.TryGetSourceObject<IContextItemWithDataObject>(out var contextItemWithDataObject))
			{
				// When the item was imported from a mass data item, that original item is exported
				// instead of the wrapper.
				if (contextItemWithDataObject.ImportSource is IMassDataContextItem importSourceMassDataContextItem)
				{
					NavigateToContextItem(navigationIntentId, importSourceMassDataContextItem);
					return;
				}

				NavigateToContextItem(navigationIntentId, contextItemWithDataObject);
				return;
			}

			// The accessor is tried last because it needs an asynchronous load. If no type
			// matches, the method returns without navigating.
			if (ExecutionContext.TryGetSourceObject<ICompleteCoreDataObjectAccessor>(out var completeCoreDataObjectAccessor))
			{
				await NavigateToCoreDataObjectAsync(navigationIntentId, completeCoreDataObjectAccessor).ConfigureAwait(false);
				return;
			}
		}

		private void NavigateToContextItem(string navigationIntentId, IContextItem contextItem)
		{
			// Navigation starts from the source form, and the intent id is wrapped in an
			// IntentProperty.
			_navigationService.Navigate(ExecutionContext.SourceForm, new IntentProperty(navigationIntentId),
				new NavigationOptions().WithExportedContext(context => context.ExportMain(contextItem)));
		}

		private async Task NavigateToCoreDataObjectAsync(string navigationIntentId, ICompleteCoreDataObjectAccessor completeCoreDataObjectAccessor)
		{
			ICoreDataObject coreDataObject;
			// Load exceptions are swallowed, and both they and a null result end the method
			// without navigating.
			try
			{
				coreDataObject = await completeCoreDataObjectAccessor.GetAsync(_dataObjectRepository).ConfigureAwait(false);
				if (coreDataObject == null)
				{
					return;
				}
			}
			catch (Exception)
			{
				return;
			}

			// A definition built from the object's type lets the factory create a
			// DataObjectContextItem, which is then filled from the loaded object before
			// navigation.
			var contextItemDefinition = new DataObjectContextItemDefinition(coreDataObject.ObjectType);
			var contextItem = _contextItemFactory.CreateContextItem<DataObjectContextItem>(contextItemDefinition, null);
			contextItem.InitializeFromDataObject(coreDataObject);

			NavigateToContextItem(navigationIntentId, contextItem);
		}
	}
}
