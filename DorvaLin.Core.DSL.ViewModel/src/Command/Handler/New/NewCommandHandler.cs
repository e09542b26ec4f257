/*
 * Handles the commands that create a new record of some object type. The type comes from the
 * command parameters or from the source widget or context item. Creation needs create rights on
 * the type, and any can-execute scripts must return true. A new editable data object is then
 * built, run through initializers and initializer scripts, and either saved directly in silent
 * mode or opened in an edit form. With the form, a TaskCompletionSource carries the result from
 * the form's dismissed event back to ExecuteAsync. CanExecute and ExecuteAsync run the same three
 * checks in the same short-circuit order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Result;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Data;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.Validation;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Data;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.New
{
	/// <summary>
	/// Each attribute binds one command identifier to this handler, so all of these commands go
	/// through the same creation flow.
	/// </summary>
	[HandlerForCommand("smartdesign.base.new")]
	[HandlerForCommand("smartdesign.appointment.new")]
	[HandlerForCommand("smartdesign.event.new")]
	[HandlerForCommand("smartdesign.holiday.newHoliday")]
	[HandlerForCommand("smartdesign.lead.new")]
	[HandlerForCommand("smartdesign.phonecall.new")]
	[HandlerForCommand("smartdesign.productusage.new")]
	[HandlerForCommand("smartdesign.project.new")]
	[HandlerForCommand("smartdesign.receipts.new")]
	[HandlerForCommand("smartdesign.serviceagreement.new")]
	[HandlerForCommand("smartdesign.task.new")]
	[HandlerForCommand("smartdesign.time.new")]
	[HandlerForCommand("smartdesign.todo.new")]
	[HandlerForCommand("smartdesignx.lead.new")]
	[HandlerForCommand("tortavel.itdtime.new_time_record")]
	public class NewCommandHandler : CommandHandler<NewCommandParameters>
	{
		private static readonly ILogger Logger = LogManager.Get<NewCommandHandler>();

		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
		private readonly IAvailabilitySet _availabilitySet;
		private readonly IWindowManager _windowManager;
		private readonly ICoreDataObjectFactory _coreDataObjectFactory;
		private readonly IDataObjectInitializerFactory _dataObjectInitializerFactory;
		private readonly IRecordNavigationFactory _recordNavigationFactory;
		private readonly INavigationService _navigationService;
		private readonly INavigationHelper _navigationHelper;
		private readonly IScriptContextRepository _scriptContextRepository;
		private readonly IDataObjectRepository _dataObjectRepository;

		/// <summary>
		/// Compiled can-execute scripts keyed by their script property, created lazily on first
		/// evaluation and kept for the handler's lifetime, so repeated CanExecute calls reuse the
		/// same instances.
		/// </summary>
		private Dictionary<ScriptProperty, IScriptInstance> _scriptInstances;

		public NewCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
							IAvailabilitySet availabilitySet,
							IWindowManager windowManager,
							ICoreDataObjectFactory coreDataObjectFactory,
							IDataObjectInitializerFactory dataObjectInitializerFactory,
							IRecordNavigationFactory recordNavigationFactory,
							INavigationService navigationService,
							INavigationHelper navigationHelper,
							IScriptContextRepository scriptContextRepository,
							IDataObjectRepository dataObjectRepository)
		{
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_availabilitySet = availabilitySet;
			_windowManager = windowManager;
			_coreDataObjectFactory = coreDataObjectFactory;
			_dataObjectInitializerFactory = dataObjectInitializerFactory;
			_recordNavigationFactory = recordNavigationFactory;
			_navigationService = navigationService;
			_navigationHelper = navigationHelper;
			_scriptContextRepository = scriptContextRepository;
			_dataObjectRepository = dataObjectRepository;
		}

		#region CommandHandler

		/// <summary>
		/// The checks short-circuit: create rights are looked up only once a type is resolved, and
		/// scripts run only if the rights check passed.
		/// </summary>
		public override CommandCanExecuteState CanExecute()
		{
			if (!TryGetObjectTypeToCreate(out var objectTypeToCreate) ||
				!HasRightsToCreateObjectType(objectTypeToCreate) ||
				!EvaluateCanExecuteScripts(objectTypeToCreate))
			{
				return CommandCanExecuteState.NotExecutable;
			}

			return CommandCanExecuteState.Executable;
		}

		public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			// ExecuteAsync does not rely on an earlier CanExecute call and repeats the same
			// checks; a failure here returns Failure without showing any dialog.
			if (!TryGetObjectTypeToCreate(out var objectTypeToCreate) ||
				!HasRightsToCreateObjectType(objectTypeToCreate) ||
				!EvaluateCanExecuteScripts(objectTypeToCreate))
			{
				return CommandResult.Failure;
			}

			// Availability is checked only after the executability checks, so the connection
			// dialog appears only for a command that could otherwise run.
			if (!_availabilitySet.DataObjectEditingAvailable)
			{
				_windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
				return CommandResult.Failure;
			}

			// Null here means the configuration hook reported failure while building
			// initialization parameters.
			var coreDataObject = await CreateNewCoreDataObjectAsync(objectTypeToCreate);
			if (coreDataObject == null)
			{
				return CommandResult.Failure;
			}

			// A missing Parameters object counts as not silent. If the silent save returns null
			// because of validation errors or a failed save, execution falls through to the edit
			// form with the same object, so the user can still complete it.
			var silent = Parameters?.Silent ?? false;
			if (silent)
			{
				var savedDataObject = await CreateSilentlyAsync(coreDataObject, cancellationToken);
				if (savedDataObject != null)
				{
					return NewCommandResult.CreateSuccess(savedDataObject);
				}
			}

			// The form's dismissed handler completes this source with the command result. If the
			// token is cancelled first, the awaited task is cancelled, and a later TrySetResult
			// from the dismissal returns false and is ignored.
			var commandCompletionSource = new TaskCompletionSource<CommandResult>();
			cancellationToken.Register(() =>
			{
				commandCompletionSource.TrySetCanceled();
			});

			try
			{
				// Only InvalidNavigationException is caught. It is logged, and an error dialog is
				// shown; other exceptions propagate to the caller.
				ShowCreateForm(coreDataObject, commandCompletionSource);
			}
			catch (InvalidNavigationException exception)
			{
				Logger.Error("Failed to navigate to edit form", exception);
				_windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);
				return CommandResult.Failure;
			}

			// The awaited result is whatever OnCreateFormDismissedAsync sets, or a cancellation if
			// the token fires first.
			return await InteractableTaskExecutor.YieldAndAwaitAsync(commandCompletionSource);
		}

		#region Command Execution

		private bool TryGetObjectTypeToCreate(out ObjectType objectType)
		{
			// An explicit type in the parameters takes precedence. The context is consulted only
			// when none was given.
			objectType = Parameters?.ObjectTypeToCreate;
			if (objectType == null)
			{
				objectType = ResolveObjectTypeToCreate();
			}

			return objectType != null;
		}

		protected virtual ObjectType ResolveObjectTypeToCreate()
		{
			// A widget that defines a main object type wins over a mass-data context item. A
			// widget whose MainObjectType is null falls through to the next check.
			if (ExecutionContext.TryGetSourceObject(out IMainObjectTypeDefiningWidgetViewModel mainObjectWidget) &&
				mainObjectWidget.MainObjectType != null)
			{
				return mainObjectWidget.MainObjectType;
			}

			// Favorite context items are excluded even though they carry an object type, so
			// invoking from a favorites list resolves to null unless a widget supplied the type.
			if (ExecutionContext.TryGetSourceObject(out IMassDataContextItemWithObjectType contextItem) &&
				!(contextItem is FavoriteMassDataContextItem))
			{
				return contextItem.ObjectType;
			}

			return null;
		}

		private bool HasRightsToCreateObjectType(ObjectType objectType)
		{
			// A type with no definition in the repository is treated as not creatable.
			return _objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectType, out var objectTypeDefinition) &&
				   objectTypeDefinition.CanCreate;
		}

		private async Task<ICoreDataObject> CreateNewCoreDataObjectAsync(ObjectType objectType)
		{
			// Steps run in a fixed order: build the parameters, derive the creation field values,
			// create the object, then run the initializers and scripts. The XrmType value is
			// already passed to the factory before any initializer runs.
			var initializationParameters = await CreateInitializationParametersAsync(objectType);
			if (initializationParameters == null)
			{
				return null;
			}

			var fieldValues = CreateCreationFieldValues(initializationParameters);
			var coreDataObject = _coreDataObjectFactory.CreateNewForEditing(objectType, fieldValues);
			return await InitializeCoreDataObjectAsync(coreDataObject, initializationParameters);
		}

		private DataObjectFieldValues CreateCreationFieldValues(IDataObjectInitializationParameters initializationParameters)
		{
			// For example, an XrmType of null or "" yields Empty field values. A value such as "X"
			// yields a single GwsType field set to "X".
			if (string.IsNullOrEmpty(initializationParameters?.XrmType))
			{
				return DataObjectFieldValues.Empty;
			}

			return new DataObjectFieldValues.Builder()
				.WithFieldValue(FieldNames.GwsType, initializationParameters.XrmType)
				.Build();
		}

		private async Task<ICoreDataObject> InitializeCoreDataObjectAsync(ICoreDataObject coreDataObject, IDataObjectInitializationParameters initializationParameters)
		{
			// Initializers supplied in the parameters replace the factory-created set entirely;
			// they are not merged with it.
			var dataObjectInitializers = Parameters?.Initializers ?? CreateInitializers(_dataObjectInitializerFactory, coreDataObject.ObjectType);
			await dataObjectInitializers.InitializeDataObjectAsync(coreDataObject, initializationParameters);

			// Initializer scripts run after the initializer collection has finished on the same
			// object.
			await ExecuteInitializerScriptsAsync(coreDataObject);

			return coreDataObject;
		}

		private async Task<IDataObjectInitializationParameters> CreateInitializationParametersAsync(ObjectType objectType)
		{
			var initialPropertyValues = Parameters?.InitializationParameters;
			// The builder is seeded with the caller's initial property values, which may be null
			// when no parameters were given.
			var initializationParametersBuilder = new DataObjectInitializationParametersBuilder(initialPropertyValues);

			var configinitializationParametersSuccessful = await ConfigureInitializationParametersBuilderAsync(initializationParametersBuilder, objectType);

			if (!configinitializationParametersSuccessful)
			{
				return null;
			}

			return initializationParametersBuilder.Build();
		}

		/// <summary>
		/// Overridable hook for choosing initializers. The default asks the factory for the type's
		/// initializers within this definition's in-app id.
		/// </summary>
		protected virtual IDataObjectInitializerCollection CreateInitializers(IDataObjectInitializerFactory dataObjectInitializerFactory, ObjectType objectType)
		{
			return dataObjectInitializerFactory.CreateInitializers(objectType, Definition.InAppId);
		}

		/// <summary>
		/// Overridable hook that may adjust the builder. Returning false aborts creation, and
		/// ExecuteAsync then returns Failure. The default accepts without changes.
		/// </summary>
		protected virtual Task<bool> ConfigureInitializationParametersBuilderAsync(DataObjectInitializationParametersBuilder initializationParametersBuilder, ObjectType objectType)
		{
			return Task.FromResult(true);
		}

		private async Task<ICoreDataObject> CreateSilentlyAsync(ICoreDataObject coreDataObject, CancellationToken cancellationToken)
		{
			// Only issues at Error level block the silent save; lower-level issues are ignored.
			if ((await coreDataObject.ValidateAsync(CoreDataValidationType.All)).Any(issue => issue.Level == Framework.Common.Validation.Data.ValidationIssueLevel.Error))
			{
				return null;
			}
			try
			{
				// The outer token is forwarded into a local source, because UpdateAsync takes a
				// CancellationTokenSource rather than a token.
				var cancellationTokenSource = new CancellationTokenSource();
				cancellationToken.Register(() =>
				{
					cancellationTokenSource.Cancel();
				});

				var updatedDataObject = await _dataObjectRepository.UpdateAsync(coreDataObject, true, cancellationTokenSource);
				return updatedDataObject;
			}
			catch (Exception exception)
			{
				// Any failure, including one caused by cancellation, is logged and turned into
				// null, which sends ExecuteAsync on to the form path.
				Logger.Error("Failed saving data object silently.", exception);
				return null;
			}
		}

		#endregion

		#region "UI"

		private void ShowCreateForm(ICoreDataObject coreDataObject, TaskCompletionSource<CommandResult> commandCompletionSource)
		{
			// The target of the later navigation is decided before the form opens and captured by
			// the dismissed handler. It requires both a root editing session and an explicit
			// request in the parameters; null parameters mean no navigation.
			var navigateToCreatedRecord = coreDataObject.Editing.IsRoot && (Parameters != null && Parameters.NavigateToRecordAfterCreation);

			var creationNavigationBuilder = _recordNavigationFactory
				.CreateForEdit(ExecutionContext.SourceForm, coreDataObject)
				.WithFormEventHandler<FormDismissingEvent>(async dismissingEvent =>
				{
					await OnCreateFormDismissingAsync();
				})
				.WithFormEventHandler<FormDismissedEvent>(async dismissedEvent =>
				{
					await OnCreateFormDismissedAsync(dismissedEvent.Result, commandCompletionSource, navigateToCreatedRecord);
				});

			// When the initialization parameters name a direct ancestor object, it is passed to
			// the form as the exported link source.
			var exportedLinkSource = Parameters?.InitializationParameters?.AncestorDataObjects?.DirectAncestor;
			if (exportedLinkSource != null)
			{
				creationNavigationBuilder.WithExportedLinkSource(exportedLinkSource);
			}

			_navigationService.Navigate(creationNavigationBuilder.Build());
		}

		private Task OnCreateFormDismissingAsync()
		{
			return Task.CompletedTask;
		}

		private Task OnCreateFormDismissedAsync(ModalFormResult modalFormResult, TaskCompletionSource<CommandResult> taskCompletionSource, bool navigateToCreatedRecord)
		{
			// Success needs a non-null result of Positive type that carries a
			// DataObjectEditingResult. A null result, any other type, or a missing result object
			// completes the command with Failure.
			if (modalFormResult != null &&
					modalFormResult.Type == ModalFormResultType.Positive &&
					modalFormResult.TryGetResultObject<DataObjectEditingResult>(out var result))
			{
				taskCompletionSource?.TrySetResult(NewCommandResult.CreateSuccess(result.CoreDataObject));

				if (navigateToCreatedRecord)
				{
					// Navigation to the saved record happens only after the command result has
					// been set.
					_navigationHelper.NavigateTo(result.CoreDataObject, null, null);
				}
			}
			else
			{
				taskCompletionSource?.TrySetResult(CommandResult.Failure);
			}

			return Task.CompletedTask;
		}

		#endregion

		#endregion

		#region "ScriptExecution"

		/// <summary>
		/// Per object type, only one instance of a script is needed
		/// - but in the context, data to the current object type must be added via global variable.
		/// </summary>
		private bool EvaluateCanExecuteScripts(ObjectType objectTypeToCreate)
		{
			// Having no scripts, or no definition for the type, counts as executable. When no
			// definition exists, HasRightsToCreateObjectType has already returned false.
			var scriptProperties = Parameters?.CanExecuteScripts?.Scripts;
			if (scriptProperties == null ||
				!scriptProperties.Any() ||
				!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectTypeToCreate, out var objectTypeDefinition))
			{
				return true;
			}
			try
			{
				var scriptContext = _scriptContextRepository.GetContext(Definition.InAppId);
				var scriptExecutionOptions = new ScriptExecutionOptions();
				// All scripts share one options object, which exposes the type definition through
				// the temporary global variable named typeToCreate.
				scriptExecutionOptions.SetTemporaryGlobalVariable("typeToCreate", new ScriptObjectTypeDefinition(objectTypeDefinition));

				foreach (var scriptProperty in scriptProperties)
				{
					// Evaluation stops at the first script that does not return true, so later
					// scripts are not run.
					if (!EvaluateCanExecuteScript(scriptContext, scriptProperty, scriptExecutionOptions))
					{
						return false;
					}
				}
				return true;
			}
			catch (Exception exception)
			{
				// A script that throws makes the command non-executable instead of propagating the
				// exception.
				Logger.Error("Failed executing canExecute script", exception);
				return false;
			}
		}

		private bool EvaluateCanExecuteScript(IScriptContext scriptContext, ScriptProperty scriptProperty, ScriptExecutionOptions options)
		{
			if (_scriptInstances == null)
			{
				_scriptInstances = new Dictionary<ScriptProperty, IScriptInstance>();
			}

			if (!_scriptInstances.TryGetValue(scriptProperty, out var scriptInstance))
			{
				scriptInstance = scriptContext.CreateScriptInstance(scriptProperty.Source);
				_scriptInstances[scriptProperty] = scriptInstance;
			}

			// True only when evaluation produced a value and that value is true; a failed
			// evaluation counts as false.
			var result = scriptInstance.Evaluate<bool>(options)
				.TryGet(out var success);

			return result && success;
		}

		private async Task ExecuteInitializerScriptsAsync(ICoreDataObject coreDataObject)
		{
			var scriptProperties = Parameters?.InitializerScripts?.Scripts;
			if (scriptProperties == null ||
				!scriptProperties.Any())
			{
				return;
			}

			try
			{
				var scriptContext = _scriptContextRepository.GetContext(coreDataObject);
				// Initializer scripts receive options that allow writing to core data objects, so
				// they can modify the new record.
				var scriptExecutionOptions = new ScriptExecutionOptions()
				{
					CoreDataObjectsWritable = true
				};

				foreach (var scriptProperty in scriptProperties)
				{
					await ExecuteInitializerScriptAsync(scriptContext, scriptProperty, scriptExecutionOptions);
				}
			}
			catch (Exception exception)
			{
				Logger.Error("Failed executing initializer script", exception);
				_windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageCommandScriptFailed);
			}
		}

		private async Task ExecuteInitializerScriptAsync(IScriptContext scriptContext, ScriptProperty scriptProperty, ScriptExecutionOptions options)
		{
			// Initializer scripts are bound to the context of the current record, so a new
			// instance is created for each execution.
			var scriptInstance = scriptContext.CreateScriptInstance(scriptProperty.Source);

			await scriptInstance.ExecuteAsync(options);
		}
		#endregion
	}
}
