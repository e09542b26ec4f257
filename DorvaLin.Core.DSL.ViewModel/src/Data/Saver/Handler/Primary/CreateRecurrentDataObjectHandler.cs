/*
 * Creates a new recurrent event through the backend for an object that is recurrent but has no
 * period GUID yet. CanHandleAsync decides whether this handler applies. SaveAsync then refuses to
 * save when offline or when external permissions are set. If the object is a duplicate, it commits
 * the duplicate and moves its pending data to a fresh saving object. Links that recurrences cannot
 * take are removed before the backend create call and added back to the caller's saving object
 * afterwards. The tag of the first object created for the new period is returned, or null when
 * there is none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Handler.Duplication;
using DorvaLin.Core.Framework.Data.Saver;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Services.Linking;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Primary
{
    public class CreateRecurrentDataObjectHandler : DataObjectSavingHandlerBase, IDataObjectPrimarySavingHandler
    {
        readonly IBackend _backend;
        readonly IServerFeatureSet _serverFeatureSet;
        readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        readonly IBackendLinkHandler _backendLinkHandler;
        readonly IDeviceInfoProvider _deviceInfoProvider;

        public CreateRecurrentDataObjectHandler(
            IBackend backend,
            IServerFeatureSet serverFeatureSet,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IBackendLinkHandler backendLinkHandler,
            IDeviceInfoProvider deviceInfoProvider)
        {
            _backend = backend;
            _serverFeatureSet = serverFeatureSet;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _backendLinkHandler = backendLinkHandler;
            _deviceInfoProvider = deviceInfoProvider;
        }

        public override async Task<bool> CanHandleAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
        {
            // The async recurrence check runs only when recurrences are available both locally and
            // on the server's recurrence endpoints.
            var isRecurrenceAvailableAndDataObjectIsRecurrence = coreDataObject.Recurrences.Available &&
                                                                 _serverFeatureSet.RecurrenceEndpoints.IsAvailable &&
                                                                 await coreDataObject.Recurrences.IsRecurrentEventAsync();

            // Returns false for an event that already has a period GUID, so this handler only
            // applies when the series does not exist yet.
            var hasNoPeriodGuid = isRecurrenceAvailableAndDataObjectIsRecurrence && await coreDataObject.Recurrences.GetPeriodGuidAsync() == null;

            return hasNoPeriodGuid;
        }

        /// <summary>
        /// Returns true for every input, so no change check can skip the create call.
        /// </summary>
        public bool IsDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
            => true;

        public async Task<DataObjectTag> SaveAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject, CancellationToken? cancellationToken)
        {
            // Creating a series needs the server, so this throws with a message for the user
            // before anything on the saving object is changed.
            if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                throw new SaveFailedException { ErrorMessageToDisplay = Strings.ErrorMessageRequireInternetConnection };
            }

            // Objects that must be saved as sync records are refused with their own message.
            if (coreDataObject.Permissions.External.RequiresSavingAsSyncRecord)
            {
                throw new SaveFailedException { ErrorMessageToDisplay = Strings.RecurrenceSaveWithExternalPermissionsNotSupportedErrorMessage };
            }

            // The caller's saving object is sent as it is unless the duplicate branch below
            // replaces it.
            var dataObjectToSave = savingDataObject;

            // The duplicate is committed first. Its pending formatted text, user tags and links
            // are then moved to a new saving object, and the original no longer holds them.
            if (coreDataObject.Duplication.IsDuplicate)
            {
                await CommitDuplicateAsync(coreDataObject, cancellationToken);

                dataObjectToSave = TransferDirtySecondaryDataToNewDataObject(savingDataObject);
            }

            await SavingDataObjectUtils.MoveDirtyFormattedTextContentsToFields(dataObjectToSave);

            // Incompatible links are taken out of dataObjectToSave's pending links and kept here.
            var linksToAdd = RemoveIncompatibleLinksToAdd(coreDataObject, dataObjectToSave);

            var createdPeriodGuid = await CreateRecurrentEventAsync(dataObjectToSave, cancellationToken);

            // They are added to savingDataObject, not dataObjectToSave, after the create call.
            // They were never sent with the series and remain pending on the caller's object.
            savingDataObject.AddLinks(linksToAdd);

            var firstCreatedDataObjectTag = await GetFirstCreatedDataObjectTag(dataObjectToSave.ObjectTypeName, createdPeriodGuid, cancellationToken);

            return firstCreatedDataObjectTag;
        }

        async Task CommitDuplicateAsync(ICoreDataObject coreDataObject, CancellationToken? cancellationToken)
        {
            try
            {
                // A null token is replaced by a default token that cannot be cancelled.
                await coreDataObject.Duplication.CommitAsync(cancellationToken ?? new CancellationToken());
            }
            catch (CoreDataObjectDuplicationException ex) when (ex.InnerException is BackendException backendException)
            {
                throw backendException;
            }
        }

        static ISavingDataObject TransferDirtySecondaryDataToNewDataObject(ISavingDataObject savingDataObject)
        {
            // Each loop below copies one kind of pending data to the new object, then clears it on
            // the original.
            var dataObjectToSave = new SavingDataObject(savingDataObject);

            foreach (var dirtyFormattedText in savingDataObject.DirtyFormattedTextFields)
            {
                dataObjectToSave.SetFormattedTextFieldContent(dirtyFormattedText.Key, dirtyFormattedText.Value.File, dirtyFormattedText.Value.ETag);
            }

            savingDataObject.ClearDirtyFormattedTextFields();

            dataObjectToSave.SetAddedUserTags(savingDataObject.AddedUserTags);
            dataObjectToSave.SetRemovedUserTags(savingDataObject.RemovedUserTags);
            savingDataObject.ClearDirtyUserTags();

            dataObjectToSave.AddLinks(savingDataObject.DirtyLinks.LinksToAdd);

            dataObjectToSave.RemoveLinks(savingDataObject.DirtyLinks.LinksToRemove);

            savingDataObject.RevertDirtyLinks();

            return dataObjectToSave;
        }

        /// <summary>
        /// Returns the incompatible links, not the kept ones. For example, pending links A, B and C
        /// with B incompatible leave A and C pending and return B. With no incompatible link, the
        /// pending links stay untouched and an empty list is returned.
        /// </summary>
        IEnumerable<LinkObject> RemoveIncompatibleLinksToAdd(ICoreDataObject recurrenceCoreDataObject, ISavingDataObject dataObjectToSave)
        {
            var incompatibleLinksToAdd = RecurrenceUtils.GetIncompatibleLinksFromRecurrences(
                _objectTypeDefinitionRepository,
                _backendLinkHandler,
                recurrenceCoreDataObject,
                dataObjectToSave.DirtyLinks.LinksToAdd).ToList();

            if (incompatibleLinksToAdd.Any())
            {
                // Except compares with LinkObject equality and also drops repeated entries from
                // the kept list.
                var compatibleLinksToAdd = dataObjectToSave.DirtyLinks.LinksToAdd.Except(incompatibleLinksToAdd).ToList();

                // Reverting drops every pending link, so only the compatible ones are added back.
                dataObjectToSave.RevertDirtyLinks();

                dataObjectToSave.AddLinks(compatibleLinksToAdd);
            }

            return incompatibleLinksToAdd;
        }

        async Task<GUID> CreateRecurrentEventAsync(ISavingDataObject savingDataObject, CancellationToken? cancellationToken)
        {
            // Added user tags and pending links travel with the object in this single call.
            // Removed tags are not passed.
            var createdPeriodGuid = await _backend.CreateRecurrentEvent(savingDataObject.ObjectTypeName, savingDataObject, savingDataObject.AddedUserTags, savingDataObject.DirtyLinks.LinksToAdd, cancellationToken);

            // After the create call, pending links and tags are cleared from the saving object.
            savingDataObject.RevertDirtyLinks();
            savingDataObject.ClearDirtyUserTags();

            return createdPeriodGuid;
        }

        async Task<DataObjectTag> GetFirstCreatedDataObjectTag(ObjectTypeName recurrentObjectTypeName, GUID periodGuid, CancellationToken? cancellationToken)
        {
            // Looks up the first object of the newly created period. A null result makes the
            // method return null.
            var firstCreatedDataObjectGuid = await RecurrenceUtils.GetFirstDataObjectGuidAsync(_backend, recurrentObjectTypeName, periodGuid, cancellationToken ?? new CancellationToken());

            IDataObject firstCreatedDataObject;
            if (firstCreatedDataObjectGuid == null)
            {
                return null;
            }

            // Only the Gguid field is requested, which is what DataObjectTag.FromDataObject gets
            // from the fetched object.
            firstCreatedDataObject = await _backend.GetDataObject(recurrentObjectTypeName, firstCreatedDataObjectGuid, false, false, false, new[] { FieldNames.Gguid }, cancellationToken: cancellationToken);

            var firstCreatedDataObjectTag = DataObjectTag.FromDataObject(firstCreatedDataObject);

            return firstCreatedDataObjectTag;
        }
    }
}
