/*
 * Applies an opportunity position edited in a modal form back onto its parent opportunity.
 * ExecuteAsync first checks that the form's source object is a dependent OpportunityPosition. It
 * then validates the position when form apply events ran, and either merges it into a parent that
 * is already being edited, or clones the parent, merges into the clone and saves that clone.
 * ApplyUpdatedPositionAsync does the merge: it adds the position to the position tree when no
 * equivalent exists, and otherwise copies only its changed fields onto the match.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Saver;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Opportunity
{
    [HandlerForCommand("smartdesign.opportunity.apply")]
    public class OpportunityPositionApplyCommandHandler : CommandHandler
    {
        private readonly IDialogManager _dialogManager;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IOpportunityPositionHelper _opportunityPositionHelper;

        public OpportunityPositionApplyCommandHandler(IDialogManager dialogManager,
            ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectRepository dataObjectRepository,
            IOpportunityPositionHelper opportunityPositionHelper)
        {
            _dialogManager = dialogManager;
            _coreDataObjectFactory = coreDataObjectFactory;
            _dataObjectRepository = dataObjectRepository;
            _opportunityPositionHelper = opportunityPositionHelper;
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            ICoreDataObject sourceCoreDataObject;

            // Fails unless there is a context whose source object is a dependent object named
            // OpportunityPosition; in that case the form, if any, is closed with a negative
            // result.
            if (ExecutionContext == null ||
                ExecutionContext.TryGetSourceObject(out sourceCoreDataObject) == false ||
                !(sourceCoreDataObject is IDependentCoreDataObject) ||
                sourceCoreDataObject.ObjectTypeName != ObjectTypeNames.OpportunityPosition)
            {
                ExecutionContext?.SourceForm.DismissAsync(ModalFormResultType.Negative).Forget();
                return CommandResult.Failure;
            }

            var positionCoreDataObject = (IDependentCoreDataObject) sourceCoreDataObject;

            try
            {
                // The whole validate-and-apply sequence runs through the source form's progress
                // tracker, so all of its failures reach the catch blocks below.
                await (ExecutionContext.SourceForm?.ProgressTracker).ExecuteAsync(async () =>
                {
                    // Validation only happens when the form's apply events report that they
                    // executed; otherwise the position goes straight to OnBeforeSaveAsync.
                    if (ExecutionContext.SourceForm != null &&
                        (await ExecutionContext.SourceForm.ExecuteApplyEventsAsync()).EventsExecuted)
                    {
                        await ValidatePositionAsync(positionCoreDataObject);
                    }

                    await positionCoreDataObject.OnBeforeSaveAsync();

                    // A parent already in edit mode is updated in memory only; a parent in read
                    // mode is cloned, updated and persisted by SaveParentOpportunityAsync.
                    if (positionCoreDataObject.Parent.IsEditingObject)
                    {
                        await ApplyUpdatedPositionAsync(positionCoreDataObject.Parent, positionCoreDataObject);
                    }
                    else
                    {
                        await SaveParentOpportunityAsync(positionCoreDataObject);
                    }
                });
            }
            catch (FormEventExecutionException ex)
            {
                _dialogManager.ShowDialog(Strings.ErrorTitle, ex.DisplayMessage);
                return CommandResult.Failure;
            }
            catch (SaveValidationException ex)
            {
                _dialogManager.ShowDialog(Strings.ErrorTitle, ex.Message);
                return CommandResult.Failure;
            }
            catch (Exception ex)
            {
                _dialogManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);

                Logger.Error("Failed to save opportunity position in read mode", ex);

                ExecutionContext.SourceForm?.DismissAsync(ModalFormResultType.Negative).Forget();
                return CommandResult.Failure;
            }

            ExecutionContext.SourceForm?.DismissAsync(ModalFormResultType.Positive).Forget();
            return CommandResult.Success;
        }

        private async Task ValidatePositionAsync(ICoreDataObject coreDataObject)
        {
            // An empty or null error string counts as valid. Otherwise the exception message is
            // the generic text, an empty line, then the specific error, because two newlines are
            // appended.
            var validationError = await RecordFormValidator.GetValidationErrorAsync(ExecutionContext.SourceForm, coreDataObject);
            if (string.IsNullOrEmpty(validationError) == false)
            {
                throw new SaveValidationException(Strings.ErrorMessageHasValidationIssues
                    + Environment.NewLine
                    + Environment.NewLine + validationError);
            }
        }

        private async Task SaveParentOpportunityAsync(IDependentCoreDataObject positionCoreDataObject)
        {
            // The parent itself is not modified; the position is merged into an editable clone,
            // and that clone is what gets written through UpdateAsync.
            var clonedOpportunity = _coreDataObjectFactory.CloneForEditing(positionCoreDataObject.Parent);
            await ApplyUpdatedPositionAsync(clonedOpportunity, positionCoreDataObject);
            await _dataObjectRepository.UpdateAsync(clonedOpportunity, true);
        }

        private async Task ApplyUpdatedPositionAsync(ICoreDataObject opportunityCoreDataObject, IDependentCoreDataObject editingPositionCoreDataObject)
        {
            IDependentCoreDataObject editedPositionObject;
            // A parent without a collection for this object type raises a plain Exception, which
            // ExecuteAsync turns into the unknown-error dialog and a log entry.
            if (opportunityCoreDataObject.DependentObjects.TryGetDependentObjectCollection(
                editingPositionCoreDataObject.ObjectType, out var editedPositionObjectCollection) == false)
            {
                throw new Exception($"Failed to get dependent object {editingPositionCoreDataObject.ObjectTypeName}");
            }
            // The collection is loaded before searching so that an existing matching position can
            // be found instead of being added twice.
            await editedPositionObjectCollection.EnsureLoadedAsync();
            editedPositionObject = editedPositionObjectCollection.GetObjects(false)
                .FirstOrDefault(dependentObject => dependentObject.IsEquivalentTo(editingPositionCoreDataObject));

            // The tree is built over the whole collection and disposed when the using block ends,
            // in both the add and the update branch.
            using (var tree = await _opportunityPositionHelper.CreatePositionTreeAsync(editedPositionObjectCollection))
            {
                if (editedPositionObject == null)
                {
                    tree.Add(editingPositionCoreDataObject);
                }
                else
                {
                    // For example, if only Quantity and Price were changed in the form, only those
                    // two fields are written onto the existing position; its other fields keep
                    // their values.
                    CopyDirtyFields(editingPositionCoreDataObject, editedPositionObject);
                    editedPositionObject.MarkAsDirty();
                }
            }
        }

        private void CopyDirtyFields(ICoreDataObject sourceCoreDataObject, ICoreDataObject targetCoreDataObject)
        {
            // When the source's wrapped object is not an ISavingDataObject, nothing is copied, yet
            // the caller still marks the target dirty.
            var sourceSavingDataObject = sourceCoreDataObject.WrappedDataObject as ISavingDataObject;
            if (sourceSavingDataObject != null)
            {
                var targetDataObject = targetCoreDataObject.WrappedDataObject;
                // Each dirty field is written inside one BatchChange call on the target, rather
                // than as separate changes.
                targetCoreDataObject.BatchChange(() =>
                {
                    foreach (var fieldName in sourceSavingDataObject.DirtyFieldNames)
                    {
                        targetDataObject.SetField(fieldName, sourceSavingDataObject.GetField(fieldName));
                    }
                });
            }
        }

        /// <summary>
        /// Used only in the general catch of ExecuteAsync to record unexpected failures together
        /// with the exception.
        /// </summary>
        private static readonly ILogger Logger = LogManager.Get<OpportunityPositionApplyCommandHandler>();
    }
}
