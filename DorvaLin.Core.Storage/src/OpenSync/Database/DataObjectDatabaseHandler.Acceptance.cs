/*
 * Settles pending local changes on stored sync records and compares local journal positions with
 * the server's. Acceptance loads the records for the given tags, removes those whose pending
 * change is a deletion, and writes the rest back with their change marks cleared. The journal
 * check rebuilds the domain object from its stored record and reports whether it is ahead of the
 * server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Common.Filtering;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.Files;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
    public sealed partial class DataObjectDatabaseHandler : OpenSyncDatabaseHandlerBase, IDataObjectDatabaseHandler
    {
        #region Public Methods

        /// <inheritdoc />
        public async Task AcceptDataObjects(IList<DataObjectTag> tags)
        {
            // Tags without a stored record are skipped.
            var dataObjectsWithoutChanges = (await this.GetOpenSyncDataObjects(tags)).Where(data => data != null).ToList();

            // remove already deleted data objects...
            var deletedObjects = dataObjectsWithoutChanges.Where(data => data.ChangeType == SyncOperationType.Delete).ToList();
            // Deleted records are removed, not re-marked; each tag is rebuilt from the record's
            // own type name and id.
            await this.RemoveDataObjects(deletedObjects.Select(data => new DataObjectTag((ObjectTypeName)data.ObjectTypeName, (GUID)data.Gguid)));

            // re-mark others...
            var clearedChanges = dataObjectsWithoutChanges.Except(deletedObjects).Select(this.ClearChanges).ToList();
            // Domain objects and records both come from the same cleared list, so the two
            // sequences stay in matching order.
            await this.InsertOrReplaceAll(clearedChanges.Select(_dataObjectUtil.CreateDataObject), clearedChanges);
        }

        /// <inheritdoc />
        public async Task<bool> HasLaterJournalEntries(IDataObject serverDataObject, int serverMaxJournalId)
        {
            var existingOpenSyncDataObject = await this.GetOpenSyncDataObject((GUID)serverDataObject.GGUID, serverDataObject.ObjectTypeName);

            // With no local record there is nothing that could be later.
            if (existingOpenSyncDataObject == null)
            {
                return false;
            }

            int? localMaxJournalId = _dataObjectUtil.CreateDataObject(existingOpenSyncDataObject).MaxJournalId;

            // A missing local id counts as not later; local 12 against server 10 gives true, while
            // equal ids give false.
            return localMaxJournalId.HasValue && localMaxJournalId > serverMaxJournalId;
        }
        #endregion
    }
}
