/*
 * Removes the company assignment from a contact person shown in a form, after the user confirms in
 * a yes/no dialog. CanExecute needs a source form in normal mode and a completed core data object,
 * obtained through a command task, whose address type is contact person. Execution edits the
 * object returned by CloneForEditing. It first removes the link to the company named in the
 * primary organisation field, then clears that field, and saves through the repository. Save
 * conflicts and other failures are logged and shown as error dialogs, and the work runs under the
 * form's progress display when a form is available.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.CompanyAssignment
{
    [HandlerForCommand("smartdesign.address.remove_company_assignment")]
    public class RemoveCompanyAssignmentCommandHandler : CommandHandler
    {
        private static readonly ILogger Logger = LogManager.Get<RemoveCompanyAssignmentCommandHandler>();

        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly ISpecialLinkDefinitionProvider _specialLinkDefinitionProvider;
        private readonly IWindowManager _windowManager;
        /// <summary>
        /// Supplies the completed source object; CanExecute polls it, while
        /// UnassignCompanyAndSaveAsync awaits it.
        /// </summary>
        private readonly CompleteCoreDataObjectCommandTask _completeCoreDataObjectCommandTask;

        public RemoveCompanyAssignmentCommandHandler(IDataObjectRepository dataObjectRepository, ICoreDataObjectFactory coreDataObjectFactory, ISpecialLinkDefinitionProvider specialLinkDefinitionProvider, IWindowManager windowManager)
        {
            _dataObjectRepository = dataObjectRepository;
            _coreDataObjectFactory = coreDataObjectFactory;
            _specialLinkDefinitionProvider = specialLinkDefinitionProvider;
            _windowManager = windowManager;

            _completeCoreDataObjectCommandTask = new CompleteCoreDataObjectCommandTask(dataObjectRepository, this);
        }

        public override CommandCanExecuteState CanExecute()
        {
            var formViewModel = ExecutionContext.SourceForm;
            // A missing form or any mode other than Normal rules the command out before the object
            // is even consulted.
            if (formViewModel == null || formViewModel.Mode != FormMode.Normal)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            // While the object is still being completed, the state is Indeterminate.
            if (!_completeCoreDataObjectCommandTask.TryGetResult(out var coreDataObject))
            {
                return CommandCanExecuteState.Indeterminate;
            }

            // A completed task may still yield null. That counts as not executable, as does any
            // address whose type is not contact person.
            if (coreDataObject == null || !IsContactPerson(coreDataObject))
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        private bool IsContactPerson(ICoreDataObject coreDataObject)
        {
            return coreDataObject.GetAddressType() == AddressUtil.AddressType.ContactPerson;
        }


        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            // Any dialog result other than Positive returns Failure, and nothing is changed.
            if (!await ConfirmRemovalAsync())
            {
                return CommandResult.Failure;
            }

            await UnassignCompanyAndSaveAsync();

            return CommandResult.Success;
        }

        private async Task<bool> ConfirmRemovalAsync()
        {
            // The command's label becomes the dialog title; with no definition or no label, an
            // empty title is used.
            var title = Definition?.Label ?? (TranslationProperty) string.Empty;
            var message = Strings.RemoveOrganizationAssignmentRequestText;
            var positiveButtonText = Strings.DialogYesButtonText;
            var negativeButtonText = Strings.DialogNoButtonText;
            var dialog = DialogBuilder.CreateDialog(title, message)
                .WithPositiveAction(positiveButtonText)
                .WithNegativeAction(negativeButtonText)
                .Build();

            return await _windowManager.ShowDialogAsync(dialog) == DialogResult.Positive;
        }

        private async Task UnassignCompanyAndSaveAsync()
        {
            await ExecuteWithProgressAsync(async () =>
            {
                var originalCoreDataObject = await _completeCoreDataObjectCommandTask.GetResultAsync();

                // A null object ends the work quietly, and ExecuteAsync still reports Success.
                if (originalCoreDataObject == null)
                {
                    return;
                }

                // Changes go onto the object from CloneForEditing rather than onto the task's
                // result, and only that edited object is saved.
                var editedCoreDataObject = _coreDataObjectFactory.CloneForEditing(originalCoreDataObject);

                UnassignCompany(editedCoreDataObject);
                await SaveContactPersonAsync(editedCoreDataObject);
            });
        }

        private void UnassignCompany(ICoreDataObject contactPersonCoreDataObject)
        {
            // Unlinking must come first because it reads the primary organisation field to find
            // the company guid. Clearing the field first would leave the link in place.
            UnlinkCompany(contactPersonCoreDataObject);
            contactPersonCoreDataObject[FieldNames.Address.PrimaryOrganisation].SetValue<string>(null);
        }

        private void UnlinkCompany(ICoreDataObject contactPersonCoreDataObject)
        {
            // The field holds the company guid as a string, so it must be parsed before the link
            // can be addressed.
            var primaryOrganisationGuidValue = contactPersonCoreDataObject[FieldNames.Address.PrimaryOrganisation].GetValue<string>();

            // If the primary organisation guid is empty (null or just an empty string) we don't need to do anything.
            // Also, If the primary organisation is not a parsable guid this would be a broken/unexpected state. So why not fail silently?!
            if (string.IsNullOrEmpty(primaryOrganisationGuidValue) ||
                !GUID.TryParse(primaryOrganisationGuidValue, out GUID primaryOrganisationGuid))
            {
                return;
            }

            // The link definition is looked up per contact person object, and a null result skips
            // only the link removal; the field is still cleared afterwards.
            var contactPersonToCompanyLinkDefinition = _specialLinkDefinitionProvider.GetContactPersonToCompanyLinkDefinition(contactPersonCoreDataObject);

            if (contactPersonToCompanyLinkDefinition == null)
            {
                // We don't expect that this will occur...
                return;
            }

            contactPersonCoreDataObject.Links.RemoveLink(contactPersonCoreDataObject.ObjectType, primaryOrganisationGuid, contactPersonToCompanyLinkDefinition);
        }

        /// <summary>
        /// Failures are caught inside this method, so ExecuteAsync returns Success even after a
        /// failed save; the user learns of it only from the error dialog.
        /// </summary>
        private async Task SaveContactPersonAsync(ICoreDataObject contactPersonCoreDataObject)
        {
            try
            {
                // The filtered catch below must stay before the general one. An update whose inner
                // exception is an ETag mismatch gets the conflict message asking for a reload.
                // Every other exception gets the generic save-failed message.
                await _dataObjectRepository.UpdateAsync(contactPersonCoreDataObject);
                // The window reload is started but not awaited, so the command can finish before
                // the reload does.
                _windowManager.ReloadAsync().Forget();
            }
            catch (Exception e) when (e.InnerException is IncorrectETagException)
            {
                Logger.Error("Failed unassigning the company from the contact person because of update conflict.", e);
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ConflictOnSaveItemChangedWithReloadMessage);
            }
            catch (Exception e)
            {
                Logger.Error("Failed unassigning the company from the contact person.", e);
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageSaveFailed);
            }
        }

        private async Task ExecuteWithProgressAsync(Func<Task> action)
        {
            // With a source form, the action runs under its progress display; otherwise it runs
            // directly with no progress shown.
            if (ExecutionContext?.SourceForm != null)
            {
                await ExecutionContext.SourceForm.ExecuteWithProgressAsync(action);
            }
            else
            {
                await action();
            }
        }
    }
}
