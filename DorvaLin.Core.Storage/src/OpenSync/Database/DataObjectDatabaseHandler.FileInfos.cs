/*
 * Reads favourite data and attached file rows from the sync database. GetAll and
 * GetFavorizationState work on stored data object records. The three file-info queries read
 * OpenSyncFileInfo rows by status: Existing rows answer lookups for a single record, while
 * PendingUpload rows are gathered across every record. Each method opens its connection through
 * GetConnectionAsync before querying.
 */
using VelreRa.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.OpenSync.Database;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using FavorizationState = DorvaLin.Core.Storage.Common.FavorizationState;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
    public sealed partial class DataObjectDatabaseHandler : OpenSyncDatabaseHandlerBase, IDataObjectDatabaseHandler
    {

        /// <summary>
        /// Only query.Filter is read from the query; a null query or a null filter returns every
        /// record from GetFavoriteOpenSyncDataObjects unfiltered.
        /// </summary>
        public async Task<DataObjectList> GetAll(Query query, ObjectTypeName objectTypeName)
        {
            var result = await GetFavoriteOpenSyncDataObjects(objectTypeName);

            // With a filter, only the favourites that satisfy it are returned.
            if (query?.Filter != null)
            {
                var queryResult = FilterDataObjects(_dataObjectUtil.CreateDataObjectList(result).Objects, query.Filter, false);
                return new DataObjectList(queryResult);
            }

            return _dataObjectUtil.CreateDataObjectList(result);
        }

        public async Task<FavorizationState> GetFavorizationState(GUID gguid, ObjectTypeName objectTypeName)
        {
            // A null GUID skips the lookup and reports NotFavorized, the same as a record that is
            // not stored.
            var openSyncDataObject = gguid != null ? (await GetOpenSyncDataObject(gguid, objectTypeName)) : null;

            // The fallback applies only when no record was found; a stored record's own state is
            // returned as it is.
            return openSyncDataObject?.FavorizationState ?? FavorizationState.NotFavorized;
        }

        /// <summary>
        /// Rows are matched on file id together with object type and GGUID, so the same file id
        /// under another record is not returned.
        /// </summary>
        public async Task<OpenSyncFileInfo> GetOpenSyncFileInfo(string fileId, ObjectTypeName objectTypeName, GUID gguid)
        {
            var connection = await GetConnectionAsync();
            {
                var objectTypeNameString = objectTypeName.ToString();
                // Type and GUID are compared as strings, since that is how the rows hold them.
                var gguidString = gguid.ToString();

                // Only Existing rows match; a file that is pending upload returns null.
                return await connection.QueryFirstOrDefaultAsync<OpenSyncFileInfo>(
                    row => (int)row.Status == (int)OpenSyncFileInfoStatus.Existing &&
                    row.ObjectTypeName == objectTypeNameString && row.Gguid == gguidString && row.Id == fileId);
            }
        }

        public async Task<DataObjectFileInfoList> GetOpenSyncFileInfoList(ObjectTypeName objectTypeName, GUID gguid)
        {
            var connection = await GetConnectionAsync();
            {
                var objectTypeNameString = objectTypeName.ToString();
                var gguidString = gguid.ToString();
                // No file id is given here, so every Existing file of the record is returned; no
                // match gives an empty list, not null.
                var result = await connection.QueryAsync<OpenSyncFileInfo>(
                    row => (int)row.Status == (int)OpenSyncFileInfoStatus.Existing &&
                           row.ObjectTypeName == objectTypeNameString &&
                           row.Gguid == gguidString);

                var openSyncFileInfo = new DataObjectFileInfoList();
                // Each database row is converted, so callers receive DataObjectFileInfo entries
                // rather than OpenSyncFileInfo rows.
                openSyncFileInfo.AddRange(result.Select((OpenSyncFileInfo info) =>
                {
                    return info.ToDataObjectFileInfo();
                }));

                return openSyncFileInfo;
            }
        }

        public async Task<IEnumerable<OpenSyncFileInfo>> GetOpenSyncFileInfosForUpload()
        {
            var connection = await GetConnectionAsync();
            {
                // Returns pending uploads across all object types and records, not scoped to one
                // object.
                return await connection.QueryAsync<OpenSyncFileInfo>(row => row.Status == OpenSyncFileInfoStatus.PendingUpload);
            }
        }
    }
}
