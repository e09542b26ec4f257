/*
 * Removes a contact person's company assignment after the user confirms it in a dialog. CanExecute
 * and the execute path share one CompleteCoreDataObjectCommandTask, so both work on the same
 * loaded data object. On confirmation, the loaded object is cloned for editing. The link to the
 * company named in its PrimaryOrganisation field is removed, the field is cleared, and the clone
 * is saved through the repository. A failed save is logged and shown in an error dialog rather
 * than rethrown.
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
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address.CompanyAssignment
{
    /// <summary>
    /// Binds this handler to the command id, so the framework routes that command here.
    /// </summary>
    [HandlerForCommand("smartdesign.address.remove_company_assignment")]
    public class RemoveCompanyAssignmentCommandHandler : CommandHandler
    {
        private static readonly ILogger Logger = LogManager.Get<RemoveCompanyAssignmentCommandHandler>();

        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly ISpecialLinkDefinitionProvider _specialLinkDefinitionProvider;
        private readonly IWindowManager _windowManager;

        /// <summary>
        /// Built with this handler and the repository; it supplies the complete data object that
        /// CanExecute tests and UnassignCompanyAndSaveAsync edits.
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

        /// <summary>
        /// The checks run in order: a missing form or one not in Read mode blocks the command
        /// first; then a pending load gives Indeterminate; only a loaded contact person is
        /// Executable.
        /// </summary>
        public override CommandCanExecuteState CanExecute()
        {
            var formViewModel = ExecutionContext.SourceForm;
            if (formViewModel == null || formViewModel.Mode != DSL.Model.Form.FormState.Read)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            // TryGetResult returns false while the object isn't available yet, so this reports
            // Indeterminate instead of waiting for the load.
            if (!_completeCoreDataObjectCommandTask.TryGetResult(out var coreDataObject))
            {
                return CommandCanExecuteState.Indeterminate;
            }

            return coreDataObject != null && IsContactPerson(coreDataObject) ? CommandCanExecuteState.Executable : CommandCanExecuteState.NotExecutable;
        }

        private bool IsContactPerson(ICoreDataObject coreDataObject)
        {
            return coreDataObject.GetAddressType() == AddressUtil.AddressType.ContactPerson;
        }

        /// <summary>
        /// Declining returns Failure with nothing changed. Success is returned even when the save
        /// fails, because SaveContactPersonAsync catches save errors and reports them in a dialog.
        /// </summary>
        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            var removalConfirmed = await ConfirmRemovalAsync();
            if (!removalConfirmed)
            {
                return CommandResult.Failure;
            }

            await UnassignCompanyAndSaveAsync();
            return CommandResult.Success;
        }

        private async Task<bool> ConfirmRemovalAsync()
        {
            // The title falls back to an empty translation when Definition or its Label is null.
            var title = Definition?.Label ?? (TranslationProperty)string.Empty;
            var message = Strings.RemoveOrganizationAssignmentRequestText;
            var yesText = Strings.DialogYesButtonText;
            var noText = Strings.DialogNoButtonText;
            var dialog = DialogBuilder.CreateDialog(title, message)
                .WithPositiveAction(yesText)
                .WithNegativeAction(noText)
                .Build();
            var dialogResult = await _windowManager.ShowDialogAsync(dialog);
            // Only a Positive result confirms; any other dialog result counts as declining.
            return dialogResult == DialogResult.Positive;
        }

        private async Task UnassignCompanyAndSaveAsync()
        {
            await ExecuteWithProgressAsync(async () =>
            {
                // Awaits the same task CanExecute used; a null result skips editing and saving
                // entirely.
                var companyCoreDataObject = await _completeCoreDataObjectCommandTask.GetResultAsync();
                if (companyCoreDataObject != null)
                {
                    // All edits go to this clone, and the clone is what gets saved.
                    var contactPersonCoreDataObject = _coreDataObjectFactory.CloneForEditing(companyCoreDataObject);

                    UnassignCompany(contactPersonCoreDataObject);
                    await SaveContactPersonAsync(contactPersonCoreDataObject);
                }
            });
        }

        /// <summary>
        /// The order matters: UnlinkCompany reads PrimaryOrganisation to find the company id, so
        /// the field may only be cleared afterwards.
        /// </summary>
        private void UnassignCompany(ICoreDataObject contactPersonCoreDataObject)
        {
            UnlinkCompany(contactPersonCoreDataObject);
            contactPersonCoreDataObject[FieldNames.Address.PrimaryOrganisation].SetValue<string>(null);
        }

        private void UnlinkCompany(ICoreDataObject contactPersonCoreDataObject)
        {
            var companyIdStringValue = contactPersonCoreDataObject[FieldNames.Address.PrimaryOrganisation].GetValue<string>();
            // An empty value or one that is not a GUID removes no link, but UnassignCompany still
            // clears the field. For example, "abc" fails TryParse and returns here.
            if (string.IsNullOrEmpty(companyIdStringValue) || !GUID.TryParse(companyIdStringValue, out var companyId))
            {
                return;
            }

            var contactPersonOrganizationAssignmentLinkDefinition = _specialLinkDefinitionProvider.GetContactPersonToCompanyLinkDefinition(contactPersonCoreDataObject);
            // With no link definition for this contact person, no link is removed, yet the field
            // is still cleared by the caller.
            if (contactPersonOrganizationAssignmentLinkDefinition == null)
            {
                return;
            }

            contactPersonCoreDataObject.Links.RemoveLink(contactPersonCoreDataObject.ObjectType, companyId, contactPersonOrganizationAssignmentLinkDefinition);
        }

        private async Task SaveContactPersonAsync(ICoreDataObject contactPersonCoreDataObject)
        {
            try
            {
                await _dataObjectRepository.UpdateAsync(contactPersonCoreDataObject);
                // Reload runs only after a successful update and is not awaited, so the command
                // finishes without waiting for it.
                _windowManager.ReloadAsync().Forget();
            }
            catch (Exception e) when (e.InnerException is LorleRix.Backend.Exceptions.IncorrectETagException)
            {
                // An IncorrectETagException wrapped as the inner exception marks an update
                // conflict, so the user gets the message that offers a reload instead of the
                // generic save error.
                Logger.Error("Failed unassigning the company from the contact person because of update conflict.", e);
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ConflictOnSaveItemChangedWithReloadMessage);
            }
            catch (Exception e)
            {
                // Catches every other save failure; the edits stay only on the clone.
                Logger.Error("Failed unassigning the company from the contact person.", e);
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageSaveFailed);
            }
        }

        /// <summary>
        /// Runs the action under the source form's progress handling when a form exists; otherwise
        /// it awaits the action directly.
        /// </summary>
        private async Task ExecuteWithProgressAsync(Func<Task> action)
        {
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
