/*
 * Creates new data objects in the backend as a primary saving handler. CanHandleAsync accepts a
 * save only when the saving object is marked new, IsDirty reports every such object as changed,
 * and SaveAsync sends the saving object to the backend's create call and returns the resulting
 * tag.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Primary
{
    public class CreateDataObjectHandler : DataObjectSavingHandlerBase, IDataObjectPrimarySavingHandler
    {
        private readonly IBackend _backend;
        private readonly IFeatureSet _featureSet;

        public CreateDataObjectHandler(IBackend backend, IFeatureSet featureSet)
        {
            _backend = backend;
            _featureSet = featureSet;
        }

        public override Task<bool> CanHandleAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
        {
            return Task.FromResult(savingDataObject.IsNewDataObject);
        }

        /// <summary>
        /// Both arguments are ignored, so a new object counts as changed even when no field was
        /// edited.
        /// </summary>
        public bool IsDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
        {
            return true;
        }

        public async Task<DataObjectTag> SaveAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject, CancellationToken? cancellationToken)
        {
            // The recently-used tagging flag is read from the feature set on each save rather than
            // at construction, so it follows the feature's current availability.
            return await _backend.CreateDataObject(savingDataObject, _featureSet.TagAsRecentlyUsed.IsAvailable);
        }
    }
}
