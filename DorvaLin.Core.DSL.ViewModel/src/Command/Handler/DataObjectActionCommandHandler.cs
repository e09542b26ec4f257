/*
 * Runs a configured set of scripts against a data object of a given type, then validates it and
 * saves it, or opens it in an edit form when it fails validation. CanExecute and ExecuteAsync
 * apply the same gate: matching object type, editable object and type, editing-object consistency
 * in edit mode, and condition scripts that all return true. CanExecute reads the complete object
 * without waiting and reports Indeterminate until it is ready. ExecuteAsync awaits the object and
 * clones it for editing when needed. When the source form is already in edit mode, only the action
 * scripts run; otherwise they run inside the form's progress wrapper, followed by validation and
 * save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Command.Property;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Validation.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Validation;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Scripting.Data;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    /// <summary>
    /// Binds this handler to the command key given in the attribute; its parameters arrive as
    /// DataObjectActionCommandParameters.
    /// </summary>
    [HandlerForCommand("smartdesign.base.dataobject_action")]
    public class DataObjectActionCommandHandler : CommandHandler<DataObjectActionCommandParameters>
    {
        private static readonly ILogger Logger = LogManager.Get<DataObjectActionCommandHandler>();

        private readonly IAvailabilitySet _availabilitySet;

        private readonly IDataObjectRepository _dataObjectRepository;

        private readonly ICoreDataObjectFactory _coreDataObjectFactory;

        private readonly IRecordNavigationFactory _recordNavigationFactory;

        private readonly INavigationService _navigationService;

        private readonly IScriptContextRepository _scriptContextRepository;

        private readonly IDialogManager _dialogManager;

        private readonly CompleteCoreDataObjectCommandTask _completeCoreDataObjectCommandTask;

        /// <summary>
        /// Compiled condition script instances keyed by their script property, created lazily and
        /// reused across calls. Action scripts are not cached, as they are bound to the record.
        /// </summary>
        private Dictionary<ScriptProperty, IScriptInstance> _scriptInstances;

        public DataObjectActionCommandHandler(IAvailabilitySet availabilitySet,
            IDataObjectRepository dataObjectRepository, ICoreDataObjectFactory coreDataObjectFactory, 
            IRecordNavigationFactory recordNavigationFactory, INavigationService navigationService,
            IScriptContextRepository scriptContextRepository, IDialogManager dialogManager)
        {
            _availabilitySet = availabilitySet;
            _dataObjectRepository = dataObjectRepository;
            _coreDataObjectFactory = coreDataObjectFactory;
            _recordNavigationFactory = recordNavigationFactory;
            _navigationService = navigationService;
            _scriptContextRepository = scriptContextRepository;
            _dialogManager = dialogManager;
            // The task is given this handler, so CanExecute and ExecuteAsync share one source for
            // the complete data object.
            _completeCoreDataObjectCommandTask = new CompleteCoreDataObjectCommandTask(dataObjectRepository, this);
        }

        public override CommandCanExecuteState CanExecute()
        {
            if (!TryGetTargetObjectType(out var targetObjectType))
            {
                return CommandCanExecuteState.NotExecutable;
            }

            // TryGetResult does not wait, so while the object is still loading the state is
            // Indeterminate rather than NotExecutable.
            if (!_completeCoreDataObjectCommandTask.TryGetResult(out var coreDataObject))
            {
                return CommandCanExecuteState.Indeterminate;
            }

            // && binds tighter than ||, so the edit-mode check is a single clause: in edit mode
            // the object must already be the editing object. Outside edit mode that clause never
            // blocks.
            if (coreDataObject == null || coreDataObject.ObjectType != targetObjectType ||
                !IsEditable(coreDataObject) || IsInEditMode() && !coreDataObject.IsEditingObject ||
                !EvaluateCanExecuteScripts(coreDataObject))
            {
                return CommandCanExecuteState.NotExecutable;
            }
            
            return CommandCanExecuteState.Executable;
        }

        /// <summary>
        /// Returns true when no condition scripts are configured and stops at the first script that
        /// returns false. Any exception is logged and treated as false, so a broken condition
        /// disables the command instead of throwing from CanExecute.
        /// </summary>
        private bool EvaluateCanExecuteScripts(ICoreDataObject coreDataObject)
        {
            var scripts = Parameters?.CanExecuteScripts?.Scripts;
            if (scripts == null || !scripts.Any())
            {
                return true;
            }

            try
            {
                // The context comes from the app id, not the record, which is why the compiled
                // instances can be cached across objects.
                var scriptContext = _scriptContextRepository.GetContext(Definition.InAppId);
                var options = new ScriptExecutionOptions();
                // targetType and editMode are temporary globals that the condition scripts can
                // read during this evaluation.
                options.SetTemporaryGlobalVariable("targetType", new ScriptObjectTypeDefinition(coreDataObject.ObjectTypeDefinition));
                options.SetTemporaryGlobalVariable("editMode", IsInEditMode());

                foreach (var scriptProperty in scripts)
                {
                    if (!EvaluateCanExecuteScript(scriptContext, scriptProperty, options))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.Error("Failed executing canExecute script", e);
                return false;
            }
        }

        private bool EvaluateCanExecuteScript(IScriptContext scriptContext, ScriptProperty scriptProperty,
            ScriptExecutionOptions options)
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

            // A failed evaluation or a non-boolean result counts as false.
            return scriptInstance.Evaluate<bool>(options).TryGet(out var result) && result;
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            // The connectivity check runs before anything else and is the only early failure here
            // that shows a dialog. A missing target type fails silently.
            if (!_availabilitySet.DataObjectEditingAvailable)
            {
                _dialogManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                return CommandResult.Failure;
            }

            if (!TryGetTargetObjectType(out var targetObjectType))
            {
                return CommandResult.Failure;
            }

            var coreDataObject = await GetEditingCoreDataObjectAsync();
            // Repeats the CanExecute gate against the awaited and possibly cloned object, because
            // state may have changed since CanExecute ran.
            if (coreDataObject == null || 
                coreDataObject.ObjectType != targetObjectType || !IsEditable(coreDataObject) ||
                IsInEditMode() && !coreDataObject.IsEditingObject ||
                !EvaluateCanExecuteScripts(coreDataObject))
            {
                return CommandResult.Failure;
            }
            
            try
            {
                if (IsInEditMode())
                {
                    // In edit mode only the scripts run; nothing is validated or saved here.
                    await ExecuteActionScriptsAsync(coreDataObject);
                }
                else
                {
                    await ExecuteActionsAndSaveAsync(coreDataObject);
                }
            }
            catch (InvalidNavigationException e)
            {
                Logger.Error("Failed to navigate to edit form", e);
                _dialogManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);
                return CommandResult.Failure;
            }
            catch (Exception e)
            {
                Logger.Error("Command execution failed", e);
                return CommandResult.Failure;
            }
                
            return CommandResult.Success;
        }

        private async Task<ICoreDataObject> GetEditingCoreDataObjectAsync()
        {
            try
            {
                var coreDataObject = await _completeCoreDataObjectCommandTask.GetResultAsync();
                // Outside edit mode, an object that is not already an editing object is cloned, so
                // the scripts change a copy and not the shared instance.
                if (coreDataObject != null && !IsInEditMode() && !coreDataObject.IsEditingObject)
                {
                    coreDataObject = _coreDataObjectFactory.CloneForEditing(coreDataObject);
                }

                return coreDataObject;
            }
            catch (Exception e)
            {
                // Any failure yields null, which ExecuteAsync turns into a plain Failure.
                Logger.Error("Failed to get complete data object for editing", e);
                return null;
            }
        }

        private async Task ExecuteActionsAndSaveAsync(ICoreDataObject coreDataObject)
        {
            // Scripts, validation and save or navigation all run inside one progress scope when a
            // source form exists.
            await ExecuteWithProgressAsync(async () =>
            {
                await ExecuteActionScriptsAsync(coreDataObject);

                if (await ValidateDataObjectAsync(coreDataObject))
                {
                    await SaveDataObjectAsync(coreDataObject);
                }
                else
                {
                    // An invalid object is not saved; the user gets the modified copy in an edit
                    // form to correct it.
                    OpenInEditMode(coreDataObject);
                }
            });
        }

        private async Task ExecuteActionScriptsAsync(ICoreDataObject coreDataObject)
        {
            try
            {
                var scripts = Parameters?.ExecuteScripts?.Scripts;
                if (scripts == null || !scripts.Any())
                {
                    return;
                }

                // This context is bound to the record itself, unlike the app-level context used
                // for condition scripts.
                var scriptContext = _scriptContextRepository.GetContext(coreDataObject);
                var options = new ScriptExecutionOptions();
                // Makes data objects writable to the scripts, so the actions can change the record
                // before it is saved.
                options.CoreDataObjectsWritable = true;

                // Scripts run in order, each awaited before the next, and all of them share one
                // options object.
                foreach (var scriptProperty in scripts)
                {
                    await ExecuteActionScriptAsync(scriptContext, scriptProperty, options);
                }
            }
            catch (ScriptException)
            {
                _dialogManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageCommandScriptFailed);
                throw;
            }
        }

        private async Task ExecuteActionScriptAsync(IScriptContext scriptContext, ScriptProperty scriptProperty, ScriptExecutionOptions options)
        {
            // Action scripts are bound to the record's context, which changes with every editing
            // copy, so a new instance is created for each execution.
            var scriptInstance = scriptContext.CreateScriptInstance(scriptProperty.Source);

            await scriptInstance.ExecuteAsync(options);
        }

        private async Task<bool> ValidateDataObjectAsync(ICoreDataObject coreDataObject)
        {
            // Parameters?.ValidationMode is null when there are no parameters, so validation still
            // runs in that case; only an explicit None skips it.
            if (Parameters?.ValidationMode == ValidationMode.None)
            {
                return true;
            }

            var validationResult = await coreDataObject.ValidateAsync(CoreDataValidationType.All);
            // Only Error-level issues block saving, so warnings pass. An empty result also passes,
            // because All on an empty sequence is true.
            return validationResult.All(issue => issue.Level != ValidationIssueLevel.Error);
        }
        
        private async Task SaveDataObjectAsync(ICoreDataObject coreDataObject)
        {
            await _dataObjectRepository.UpdateAsync(coreDataObject, true, null);
        }

        private void OpenInEditMode(ICoreDataObject coreDataObject)
        {
            // Builds an edit navigation from the source form for the modified object.
            var navigationRequest = _recordNavigationFactory
                .CreateForEdit(ExecutionContext.SourceForm, coreDataObject)
                .Build();
            _navigationService.Navigate(navigationRequest);
        }

        private bool TryGetTargetObjectType(out ObjectType objectType)
        {
            // Yields false when either the parameters or their target type is null.
            objectType = Parameters?.TargetObjectType;
            return objectType != null;
        }

        private async Task ExecuteWithProgressAsync(Func<Task> action)
        {
            // Without a source form the action runs directly, with no progress indication.
            if (ExecutionContext.SourceForm != null)
            {
                await ExecutionContext.SourceForm.ExecuteWithProgressAsync(action);
            }
            else
            {
                await action();
            }
        }

        private bool IsInEditMode()
        {
            // With no source form the result is false, so such calls take the validate-and-save
            // path.
            return ExecutionContext.SourceForm?.Mode == FormState.Edit;
        }

        private bool IsEditable(ICoreDataObject coreDataObject)
        {
            // A null object or a missing type definition gives false. Editing needs both
            // type-level CanEdit and instance-level Editable.
            return coreDataObject?.ObjectTypeDefinition != null &&
                   coreDataObject.ObjectTypeDefinition.CanEdit &&
                   coreDataObject.Editable;
        }
    }
}
