/*
 * Saves edits to an already stored recurrent event through the backend's recurrence endpoint.
 * CanHandleAsync accepts the object only when recurrences are available, the server offers
 * recurrence endpoints, the object is not new and it is stored as a recurrent event. SaveAsync
 * needs a server connection and rejects objects whose external permissions require a sync record.
 * It then takes one of two paths: removing the recurrence with a plain update, or choosing Single
 * or All and sending an update with the tag and link changes. A cancelled dialog ends the save
 * with SaveInterruptedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Handler.Recurrences;
using DorvaLin.Core.Framework.Data.Saver;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Services.Linking;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Recurrences;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Primary
{
    /// <summary>
    /// Saving handler that updates recurrent event in the database
    /// </summary>
    public class UpdateRecurrentDataObjectHandler : DataObjectSavingHandlerBase, IDataObjectPrimarySavingHandler
    {
        // ReSharper disable once PrivateFieldCanBeConvertedToLocalVariable
        private readonly IBackend _backend;

        // ReSharper disable once PrivateFieldCanBeConvertedToLocalVariable
        private readonly IServerFeatureSet _serverFeatureSet;

        /// <summary>
        /// Supplies the TagAsRecentlyUsed flag that is passed only to the plain update on the
        /// recurrence removal path.
        /// </summary>
        private readonly IFeatureSet _featureSet;

        // ReSharper disable once PrivateFieldCanBeConvertedToLocalVariable
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        /// <summary>
        /// Shows the confirmation dialogs built in ShowUpdateDialogAsync; the result decides
        /// between Single, All and cancel.
        /// </summary>
        private readonly IDialogManager _dialogManager;

        private readonly IDeviceInfoProvider _deviceInfoProvider;

        /// <summary>
        /// Passed with the type definition repository to RecurrenceUtils to find links that are
        /// incompatible with recurrences.
        /// </summary>
        private readonly IBackendLinkHandler _backendLinkHandler;

        /// <summary>
        /// Constructor
        /// </summary>
        public UpdateRecurrentDataObjectHandler(IBackend backend, IServerFeatureSet serverFeatureSet, IFeatureSet featureSet,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IBackendLinkHandler backendLinkHandler,
            IDialogManager dialogManager, IDeviceInfoProvider deviceInfoProvider)
        {
            _backend = backend;
            _serverFeatureSet = serverFeatureSet;
            _featureSet = featureSet;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _backendLinkHandler = backendLinkHandler;
            _dialogManager = dialogManager;
            _deviceInfoProvider = deviceInfoProvider;
        }

        /// <inheritdoc />
        public override async Task<bool> CanHandleAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
        {
            // The synchronous checks come first, so the awaited persisted-event lookup runs only
            // when all of them pass, because && short-circuits.
            return coreDataObject.Recurrences.Available
                && _serverFeatureSet.RecurrenceEndpoints.IsAvailable
                && !coreDataObject.IsNew
                && await coreDataObject.Recurrences.IsPersistedRecurrentEventAsync();
        }

        /// <inheritdoc />
        public bool IsDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
        {
            // A change to fields, links, formatted text or user tags is enough on its own to make
            // the object need saving.
            return savingDataObject.IsDirty
                   || savingDataObject.HasDirtyLinks
                   || savingDataObject.HasDirtyFormattedTextFields
                   || savingDataObject.HasDirtyUserTags;
        }

        /// <inheritdoc />
        public async Task<DataObjectTag> SaveAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject, CancellationToken? cancellationToken)
        {
            DataObjectTag dataObjectTag;

            // Recurrent updates go straight to the server endpoints, so there is no offline path
            // and the save fails with a message that can be shown to the user.
            if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                throw new SaveFailedException() { ErrorMessageToDisplay = Strings.ErrorMessageRequireInternetConnection };
            }

            // Objects that must be saved as sync records cannot use the recurrence endpoint, so
            // they are rejected before any dialog is shown.
            if (coreDataObject.Permissions.External.RequiresSavingAsSyncRecord)
            {
                throw new SaveFailedException() { ErrorMessageToDisplay = Strings.RecurrenceSaveWithExternalPermissionsNotSupportedErrorMessage };
            }

            // The period GUID addresses the series in UpdateRecurrentEvent; without it the save
            // fails with no message to display.
            GUID periodGuid = await coreDataObject.Recurrences.GetPeriodGuidAsync();
            if (periodGuid == null)
            {
                throw new SaveFailedException();
            }

            bool isRecurrentEvent = await coreDataObject.Recurrences.IsRecurrentEventAsync();

            // The handler only accepts objects stored as recurrent, so a false result here means
            // the recurrence was removed in the edit.
            if (!isRecurrentEvent)
            {
                dataObjectTag = await UpdateRecurrentRemovalEventAsync(coreDataObject, savingDataObject);
            }
            else
            {
                // The update type is settled before any data is changed or sent, so a cancel in
                // one of its dialogs leaves the dirty state untouched.
                RecurrentEventUpdateType updateType = await DetermineUpdateTypeAsync(coreDataObject, savingDataObject);

                // Formatted text is moved into the fields first because the whole savingDataObject
                // is sent as the update payload.
                await SavingDataObjectUtils.MoveDirtyFormattedTextContentsToFields(savingDataObject);
                await UpdateRecurrentEventAsync(periodGuid, savingDataObject, updateType: updateType, cancellationToken: cancellationToken);
                // The recurrent update returns no tag, so one is loaded again by GGUID; it can be
                // null if that lookup fails for a reason other than not found.
                dataObjectTag = await LoadDataObjectTagAsync(savingDataObject.ObjectTypeName, coreDataObject.GGUID, cancellationToken: cancellationToken);
            }

            return dataObjectTag;
        }

        private async Task<DataObjectTag> UpdateRecurrentRemovalEventAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
        {
            DataObjectTag dataObjectTag;

            DialogResult dialogResult = await ShowUpdateDialogAsync(Strings.RecurrenceRemoveEventConfirmationDialogText,
                positive: Strings.DialogOkButtonText, negative: Strings.DialogCancel);

            // Only an explicit cancel stops the save; any other dialog result carries on with the
            // removal.
            if (dialogResult == DialogResult.Negative)
            {
                throw new SaveInterruptedException();
            }

            // The recurrence fields are reset only after the user confirms, so a cancel keeps the
            // object recurrent.
            RecurrenceUtils.ResetRecurrenceFields(coreDataObject);

            dataObjectTag = await _backend.UpdateDataObject(savingDataObject, _featureSet.TagAsRecentlyUsed.IsAvailable);
            return dataObjectTag;
        }

        private async Task UpdateRecurrentEventAsync(GUID periodGuid, ISavingDataObject savingDataObject, RecurrentEventUpdateType updateType, CancellationToken? cancellationToken)
        {
            // Each tag and link collection goes through EnumerableOrEmpty: null or empty becomes
            // an empty array, and a non-empty one is passed as a new List copy.
            await
                _backend.UpdateRecurrentEvent(savingDataObject.ObjectTypeName, periodGuid, savingDataObject,
                    EnumerableOrEmpty<string>(savingDataObject.AddedUserTags), EnumerableOrEmpty<string>(savingDataObject.RemovedUserTags),
                    EnumerableOrEmpty<LinkObject>(savingDataObject.DirtyLinks.LinksToAdd), EnumerableOrEmpty<LinkObject>(savingDataObject.DirtyLinks.LinksToRemove),
                    updateType, cancellationToken);

            // These lines run only after the update returns; if it throws, the link and tag
            // changes stay dirty and are sent again on the next save.
            savingDataObject.RevertDirtyLinks();
            savingDataObject.ClearDirtyUserTags();
        }

        private async Task<DataObjectTag> LoadDataObjectTagAsync(ObjectTypeName objectTypeName, GUID guid, CancellationToken? cancellationToken)
        {
            try
            {
                // The object is fetched again with the field list limited to Gguid, which is
                // enough to build the tag.
                IDataObject dataObject = await _backend.GetDataObject(objectTypeName, guid, false, false, false,
                    new FieldName[] { FieldNames.Gguid }, null, cancellationToken);
                return DataObjectTag.FromDataObject(dataObject);
            }
            catch (NotFoundException)
            {
                // Not found after a successful update means the object was deleted or access was
                // lost, which is reported as a distinct error.
                throw new DataObjectUnavailableAfterSavingException() { ErrorMessageToDisplay = Strings.ErrorMessageDataObjectDeletedOrAccessDenied };
            }
            catch (Exception)
            {
                // Any other failure gives a null tag instead of failing, because the update has
                // already been applied on the server.
                return null;
            }
        }

        private async Task<RecurrentEventUpdateType> DetermineUpdateTypeAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
        {
            // Precedence is links first, then schema changes, then the user. For example, an
            // incompatible added link gives Single even when the pattern changed, and no dialog
            // appears.
            RecurrentEventUpdateType? updateType = DetermineLinkChangesUpdateTypeOverride(coreDataObject, savingDataObject);
            if (updateType != null)
            {
                return updateType.Value;
            }

            updateType = await DetermineSchemaChangesUpdateTypeOverrideAsync(coreDataObject);
            if (updateType != null)
            {
                return updateType.Value;
            }

            return await AskUserAboutUpdateTypeAsync();
        }

        private RecurrentEventUpdateType? DetermineLinkChangesUpdateTypeOverride(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
        {
            if (savingDataObject.HasDirtyLinks)
            {
                // Both added and removed links are checked, so removing an incompatible link also
                // forces Single.
                var dirtyLinks = savingDataObject.DirtyLinks.LinksToAdd.Concat(savingDataObject.DirtyLinks.LinksToRemove);

                if (RecurrenceUtils.GetIncompatibleLinksFromRecurrences(_objectTypeDefinitionRepository,
                    _backendLinkHandler, coreDataObject, dirtyLinks).Any())
                {
                    return RecurrentEventUpdateType.Single;
                }
            }

            return null;
        }


        private async Task<RecurrentEventUpdateType?> DetermineSchemaChangesUpdateTypeOverrideAsync(ICoreDataObject coreDataObject)
        {
            RecurrenceSchemaChanges? changes = coreDataObject.Recurrences.SchemaChanges;

            DialogResult dialogResult;

            // Null means the recurrence schema was not touched, so only this occurrence is updated
            // and no dialog is shown.
            if (changes != null)
            {
                // Pattern is checked before Range, so a change with both flags shows only the
                // pattern dialog; each dialog offers just update all or cancel.
                if (changes.Value.HasFlag(RecurrenceSchemaChanges.Pattern))
                {
                    dialogResult = await ShowUpdateDialogAsync(Strings.RecurrenceUpdateConfirmChangePatternDialogText,
                        neutral: Strings.RecurrenceUpdateConfirmDialogUpdateAllButton, negative: Strings.DialogCancel);

                    if (dialogResult == DialogResult.Negative)
                    {
                        throw new SaveInterruptedException();
                    }

                    return RecurrentEventUpdateType.All;
                }
                else if (changes.Value.HasFlag(RecurrenceSchemaChanges.Range))
                {
                    dialogResult = await ShowUpdateDialogAsync(Strings.RecurrenceUpdateConfirmChangeRangeDialogText,
                        neutral: Strings.RecurrenceUpdateConfirmDialogUpdateAllButton, negative: Strings.DialogCancel);

                    if (dialogResult == DialogResult.Negative)
                    {
                        throw new SaveInterruptedException();
                    }

                    return RecurrentEventUpdateType.All;
                }
            }
            else
            {
                return RecurrentEventUpdateType.Single;
            }

            // Reached when schema changes exist but neither Pattern nor Range is set, which hands
            // the choice to AskUserAboutUpdateTypeAsync.
            return null;
        }

        private async Task<RecurrentEventUpdateType> AskUserAboutUpdateTypeAsync()
        {
            var dialogResult = await ShowUpdateDialogAsync(Strings.RecurrenceUpdateConfirmDialogText,
                positive: Strings.RecurrenceUpdateConfirmDialogUpdateSingleButton, neutral: Strings.RecurrenceUpdateConfirmDialogUpdateAllButton, negative: Strings.DialogCancel);

            if (dialogResult == DialogResult.Negative)
            {
                throw new SaveInterruptedException();
            }

            // Positive maps to Single; any other non-cancel result, such as the neutral button,
            // maps to All.
            return dialogResult == DialogResult.Positive
                ? RecurrentEventUpdateType.Single : RecurrentEventUpdateType.All;
        }

        //work-around to create copies of lists (of unknown type) to prevent XServerEntry from perferming value array optimizations
        //these optimizations require the update request to be sent as byte array in the HTTP request with compression level "none"
        internal static IReadOnlyCollection<T> EnumerableOrEmpty<T>(IReadOnlyCollection<T> values)
            => values != null && values.Any() ? new List<T>(values) : System.Array.Empty<T>();

        private async Task<DialogResult> ShowUpdateDialogAsync(string text, string positive = null, string neutral = null, string negative = null)
        {
            // Every dialog from this handler shares the recurrence update title; only the text and
            // the buttons differ.
            var dialogBuilder = DialogBuilder.CreateDialog(
                Strings.RecurrenceUpdateConfirmDialogTitle,
                text);

            // Only labels that are not null or empty add a button, so each caller picks its
            // buttons by which named arguments it passes.
            if (!string.IsNullOrEmpty(positive))
                dialogBuilder = dialogBuilder.WithPositiveAction(positive);
            if (!string.IsNullOrEmpty(neutral))
                dialogBuilder = dialogBuilder.WithNeutralAction(neutral);
            if (!string.IsNullOrEmpty(negative))
                dialogBuilder = dialogBuilder.WithNegativeAction(negative);

            return await _dialogManager.ShowDialogAsync(dialogBuilder.Build());
        }
    }
}
