/*
 * Writes synchronization state for locally stored data objects through the shared database
 * connection from GetConnectionAsync. It removes file information for tagged objects, deletes
 * search containers and replaces stored records and metadata rows. It also reconciles an
 * opportunity's stored positions with a fresh result list. Each method awaits every database step
 * in sequence, so one step's writes finish before the next begins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using VelreRa.Extensions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
    /// <summary>
    /// Provides methods to handle data objects inside a database.
    /// </summary>
    public sealed partial class DataObjectDatabaseHandler : OpenSyncDatabaseHandlerBase, IDataObjectDatabaseHandler, IDatabaseHandler
    {
        /// <summary>
        /// Removes the stored file information of all referenced data objects.
        /// </summary>
        /// <param name="dataObjectTags">The tags to identify the data objects to update.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        public async Task SetDataObjectReferenceDataSynchedAsync(IEnumerable<DataObjectTag> dataObjectTags)
        {
            // Tags are handled one at a time, each removal awaited before the next; an empty
            // sequence writes nothing.
            foreach (var dataObjectTag in dataObjectTags)
            {
                await RemoveFileInfo(dataObjectTag.ObjectTypeName, dataObjectTag.GGUID);
            }
        }

        /// <inheritdoc />
        public async Task ClearSearchAsync(string gguid, string objectTypeName)
        {
            // The search container id joins the guid and the type name with an underscore, so guid
            // "G1" and type "Task" give "G1_Task".
            var searchContainerId = $"{gguid}_{objectTypeName}";
            var connection = await GetConnectionAsync();
            await connection.DeleteAsync<OpenSyncSearchDataObject>(entry => entry.Id == searchContainerId);
        }

        /// <inheritdoc />
        public async Task UpdateDataObjectsAndDependentFromResultAsync(
            ObjectTypeName parentObjectTypeName, 
            ObjectTypeName dependentDataObjectTypeName,
            GUID parentGuid, 
            IDataObjectList dependentObjects)
        {
            // Only the opportunity-to-position pair is accepted, because new positions are linked
            // to their parent through the OPPORTUNITYGUID field set below.
            if (parentObjectTypeName != ObjectTypeNames.Opportunity || 
                dependentDataObjectTypeName != ObjectTypeNames.OpportunityPosition)
            {
                throw new OfflineNotSupportedException($"No parent guid and type fieldname mapping was implemented for {parentObjectTypeName} in offline.");
            }

            var oldDependentObjects =
                await GetDependentDataObjects(parentObjectTypeName, parentGuid, dependentDataObjectTypeName);
            var oldObjects = oldDependentObjects.Objects;
            var newObjects = dependentObjects.Objects;
            // Stored positions whose GGUID is missing from the new result are deleted. With stored
            // {A,B} and new {B,C}, A is deleted, B is updated and C is created.
            var changedGuids = new HashSet<string>(newObjects.Select(dataObject => dataObject.GGUID));
            foreach (var dataObject in oldObjects.Where(dataObject => !changedGuids.Contains(dataObject.GGUID)))
            {
                // Deletes data objects, that don't exist any longer.   
                await DeleteDataObject(dataObject);
            }

            // Matching is by GGUID alone, so a new object whose GGUID is already stored is updated
            // in place, never created twice.
            var oldObjectGuids = new HashSet<string>(oldObjects.Select(dataObject => dataObject.GGUID));
            foreach (var dataObject in newObjects)
            {
                if (oldObjectGuids.Contains(dataObject.GGUID))
                {
                    await UpdateDataObject(dataObject, _dataObjectContentContractResolver);
                    continue;
                }
                
                // Only newly created positions get the parent link; updated ones keep their stored
                // field values except those carried by the new object.
                dataObject.SetField((FieldName)"OPPORTUNITYGUID", (string)parentGuid);
                await CreateDataObjectWithGuid(dataObject, (GUID)dataObject.GGUID, _dataObjectContentContractResolver);
            }
        }

        /// <inheritdoc />
        public async Task InsertOrReplaceAsync(OpenSyncDataObject dataObject)
        {
            var connection = await GetConnectionAsync();
            // SetLastUsed runs before the write so the record that is stored carries its change.
            SetLastUsed(dataObject);
            await connection.InsertOrReplaceAsync(dataObject);
        }

        /// <inheritdoc />
        public async Task SetDataObjectStateToReferencedDataAvailableIfOfflineChangeFavorizationStateToChanged(IDataObject dataObject)
        {
            var connection = await GetConnectionAsync();
            var openSyncDataObject = await GetOpenSyncDataObjectForOfflineChange(dataObject);
            // If GetOpenSyncDataObjectForOfflineChange finds no record, nothing is written.
            if (openSyncDataObject == null)
            {
                return;
            }
            openSyncDataObject.FavorizationState = Common.FavorizationState.FavorizationInProgress;
            await connection.InsertOrReplaceAsync(openSyncDataObject);
        }

        /// <inheritdoc />
        public async Task SetFixedSearchColumnsAsync(IEnumerable<ObjectTypeName> searchTypes)
        {
            var connection = await GetConnectionAsync();
            var metadata = new OpenSyncMetadata
            {
                Key = $"searchColumnObjectTypeNames",
                Value = string.Join(",", searchTypes ?? Enumerable.Empty<ObjectTypeName>())
            };
            await connection.InsertOrReplaceAsync(metadata);
        }
    }
}
