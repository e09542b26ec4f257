/*
 * Saves a newly created data object to the backend as a sync record. The handler accepts the
 * object only when it is new, when its external permissions require saving as a sync record, and
 * when the server reports that sync record permissions can be saved with data objects. IsDirty
 * returns true unconditionally. SaveAsync passes the saving object and the client's recently-used
 * tagging flag to the backend.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Primary
{
    public class CreateSyncDataObjectHandler : DataObjectSavingHandlerBase, IDataObjectPrimarySavingHandler
    {

        #region Private Members
        
        private readonly IBackend _backend;

        /// <summary>
        /// Supplies the recently-used tagging flag, which SaveAsync reads on each save.
        /// </summary>
        private readonly IFeatureSet _featureSet;

        /// <summary>
        /// Read only by CanHandleAsync, for the server-side capability check.
        /// </summary>
        private readonly IServerFeatureSet _serverFeatureSet;

        #endregion

        #region Constructors

        public CreateSyncDataObjectHandler( IBackend backend, IFeatureSet featureSet, IServerFeatureSet serverFeatureSet )
        {
            _backend = backend;
            _featureSet = featureSet;
            _serverFeatureSet = serverFeatureSet;
        }

        #endregion

        
        #region IDataObjectPrimarySavingHandler Implementation

        public override Task<Boolean> CanHandleAsync( ICoreDataObject coreDataObject, ISavingDataObject savingDataObject )
        {
            // All three conditions must hold. An object that is not new is rejected even if its
            // permissions ask for a sync record.
            return Task.FromResult( savingDataObject.IsNewDataObject && coreDataObject.Permissions.External.RequiresSavingAsSyncRecord &&
                                    _serverFeatureSet.SaveSyncRecordPermissionsWithDataObjects.IsAvailable );
        } 

        public Boolean IsDirty( ICoreDataObject coreDataObject, ISavingDataObject savingDataObject )
        {
            // Unlike the update handlers, this never consults savingDataObject.IsDirty.
            return true;
        }

        public async Task<DataObjectTag> SaveAsync( ICoreDataObject coreDataObject, ISavingDataObject savingDataObject, CancellationToken? cancellationToken )
        {
            // The backend's tag becomes the result.
            return await _backend.CreateSyncDataObject( savingDataObject, _featureSet.TagAsRecentlyUsed.IsAvailable );
        }

        #endregion

    }
}
