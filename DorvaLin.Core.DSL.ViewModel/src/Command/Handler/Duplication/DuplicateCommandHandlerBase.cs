/*
 * Duplicates the data record behind the current form and opens the unsaved copy in an edit form.
 * CanExecute gates the command on the duplication feature, a source form not in edit mode, a
 * source object of an editable type outside the blacklist, and a complete copy of that object that
 * reports itself duplicatable. ExecuteAsync first requires a server connection, then awaits the
 * complete object and re-runs CanExecute. It duplicates under a progress indicator and navigates
 * to the copy with an info message. When that edit form closes with a positive result, the saved
 * record is opened from the source form; subclasses only choose DuplicateLinks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Data;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Duplication
{
    public abstract class DuplicateCommandHandlerBase : CommandHandler, ICommandHandlerWithConditionalAvailability
    {
        private static readonly ILogger Logger = LogManager.Get<DuplicateCommandHandlerBase>();

        /// <summary>
        /// Object types whose records are never offered for duplication, here just reports;
        /// CanExecute returns NotExecutable for a source object of any type in this set.
        /// </summary>
        private readonly HashSet<ObjectTypeName> _blacklistedObjectTypeNames = new HashSet<ObjectTypeName>
        {
            ObjectTypeNames.Report
        };

        private readonly INavigationService _navigationService;
        private readonly IContextItemFactory _contextItemFactory;
        private readonly IFeatureSet _featureSet;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IWindowManager _windowManager;
        private readonly INavigationHelper _navigationHelper;
        /// <summary>
        /// Built once per handler from the repository and this handler; it supplies the fully
        /// loaded form of the source object that both CanExecute and ExecuteAsync read.
        /// </summary>
        private readonly CompleteCoreDataObjectCommandTask _completeCoreDataObjectCommandTask;
        /// <summary>
        /// Set by each subclass; passed as duplicateLinks to DuplicateAsync and also picks which
        /// sentence about links the info message shows.
        /// </summary>
        protected abstract bool DuplicateLinks { get; }

        protected DuplicateCommandHandlerBase(
            INavigationService navigationService,
            IContextItemFactory contextItemFactory,
            IFeatureSet featureSet,
            IDeviceInfoProvider deviceInfoProvider,
            IWindowManager windowManager,
            IDataObjectRepository dataObjectRepository,
            INavigationHelper navigationHelper)
        {
            _navigationService = navigationService;
            _contextItemFactory = contextItemFactory;
            _featureSet = featureSet;
            _deviceInfoProvider = deviceInfoProvider;
            _windowManager = windowManager;
            _navigationHelper = navigationHelper;

            _completeCoreDataObjectCommandTask = new CompleteCoreDataObjectCommandTask(dataObjectRepository, this);
        }

        public Task<bool> CheckAvailabilityAsync()
        {
            // Only the feature flag is checked here; the per-record checks live in CanExecute.
            return Task.FromResult(_featureSet.Duplication.IsAvailable);
        }

        public override CommandCanExecuteState CanExecute()
        {
            // Order matters: the short-circuit ensures TryGetSourceObject succeeded before
            // coreDataObject is read by the later checks. A null source form yields a null mode,
            // which is not Edit, so it passes this check.
            if (!_featureSet.Duplication.IsAvailable ||
                ExecutionContext.SourceForm?.Mode == FormState.Edit ||
                !ExecutionContext.TryGetSourceObject(out ICoreDataObject coreDataObject) ||
                _blacklistedObjectTypeNames.Contains(coreDataObject.ObjectTypeName) ||
                !coreDataObject.ObjectTypeDefinition.CanEdit)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            // While the complete object is not yet available from the task, the command stays not
            // executable.
            if (!_completeCoreDataObjectCommandTask.TryGetResult(out ICoreDataObject completeCoreDataObject))
            {
                return CommandCanExecuteState.NotExecutable;
            }

            // Duplicatability is read from the complete object, not from the possibly partial
            // source object.
            if (!completeCoreDataObject.Duplication.IsDuplicatable)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Checked first, so when offline nothing is loaded or awaited and the user only sees
            // the connection error.
            if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                return CommandResult.Failure;
            }

            ICoreDataObject completeCoreDataObject = await _completeCoreDataObjectCommandTask.GetResultAsync();

            // CanExecute is re-run because the conditions it checks, such as the form's mode, can
            // change between offering the command and running it. A null complete object is
            // treated as the same failure.
            if (CanExecute() != CommandCanExecuteState.Executable || completeCoreDataObject == null)
            {
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageDuplicationFailed);
                return CommandResult.Failure;
            }

            try
            {
                // Assigned inside the progress callback and read only after
                // ExecuteWithProgressAsync has been awaited.
                ICoreDataObject duplicatedCoreDataObject = null;
                await ExecutionContext.ExecuteWithProgressAsync(
                    async () =>
                    {
                        // The copy takes the record's permissions; only DuplicateLinks decides whether
                        // linked records are copied too. It stays unsaved until its edit form commits it.
                        duplicatedCoreDataObject = await completeCoreDataObject.Duplication.DuplicateAsync(
                            duplicatePermissions: true,
                            duplicateLinks: DuplicateLinks,
                            cancellationToken: cancellationToken);
                    });

                // Kept inside the try so an exception while navigating is logged and reported with
                // the same duplication error dialog.
                NavigateToDataRecordInEditMode(duplicatedCoreDataObject);
            }
            catch (Exception exception)
            {
                Logger.Error("DataObject duplication failed.", exception);
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageDuplicationFailed);
                return CommandResult.Failure;
            }

            return CommandResult.Success;
        }

        private void NavigateToDataRecordInEditMode(ICoreDataObject coreDataObject)
        {
            // The record-opening intent is forced into edit mode so the copy can be reviewed and
            // saved.
            var intentProperty = new IntentProperty(
                intentId: "smartdesign.base.OpenRecord",
                modeOverride: FormState.Edit,
                typeOverride: IntentType.Default);

            // The copy is exported as the main context item, which makes it the record the opened
            // form edits.
            IDataObjectContextItem contextItem = _contextItemFactory.CreateDataObjectContextItem(coreDataObject);

            string infoMessage = GenerateDuplicationInfoMessage(coreDataObject.ObjectTypeName);

            _navigationService.Navigate(
                sourceForm: ExecutionContext?.SourceForm,
                intentProperty: intentProperty,
                navigationOptions: new NavigationOptions(NavigationFlags.None)
                    .WithExportedContext(context => { context.ExportMain(contextItem); })
                    .WithFormParameters(formParameters =>
                    {
                        // Adds the explanatory banner at Info level and subscribes to the form's
                        // dismissal so the saved copy can be opened afterwards.
                        formParameters.WithParameter(
                                new MessageFormParameter(
                                    message: infoMessage,
                                    messageBlockLevel: MessageBlockLevel.Info))
                            .WithEventHandler<FormDismissedEvent>(
                                dismissedEvent => DuplicationEditFormDismissedAsync(dismissedEvent.Result));
                    }));
        }

        /// <summary>
        /// Runs when the edit form closes. A non-positive result, or one carrying no
        /// DataObjectEditingResult, ends here with nothing done; otherwise the saved record is
        /// opened relative to the original source form. It works synchronously and returns a
        /// completed task.
        /// </summary>
        private Task DuplicationEditFormDismissedAsync(ModalFormResult modalFormResult)
        {
            if (modalFormResult.Type != ModalFormResultType.Positive)
            {
                return Task.CompletedTask;
            }

            if (!modalFormResult.TryGetResultObject(out DataObjectEditingResult dataObjectEditingResult))
            {
                return Task.CompletedTask;
            }

            _navigationHelper.NavigateTo(dataObjectEditingResult.CoreDataObject, ExecutionContext.SourceForm);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Line one is the editing notice, line two states whether links were copied, and address
        /// records get a third line about distribution lists. For example, an address duplicated
        /// with DuplicateLinks true yields the editing notice, the with-links sentence and the
        /// distribution-list sentence, each on its own line.
        /// </summary>
        private string GenerateDuplicationInfoMessage(ObjectTypeName objectTypeName)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(Strings.DuplicateCreateFormMessageEditing);
            stringBuilder.Append(DuplicateLinks
                ? Strings.DuplicateCreateFormMessageWithLinks
                : Strings.DuplicateCreateFormMessageWithoutLinks);
            if (objectTypeName == ObjectTypeNames.Address)
            {
                stringBuilder.AppendLine();
                stringBuilder.Append(Strings.DuplicateCreateFormMessageWithoutDistributionLists);
            }

            return stringBuilder.ToString();
        }
    }
}
