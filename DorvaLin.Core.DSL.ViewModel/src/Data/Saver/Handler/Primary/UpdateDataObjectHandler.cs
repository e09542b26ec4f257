/*
 * Saves changes to an existing data object that does not implement IDependentCoreDataObject.
 * CanHandleAsync accepts only objects that are not new and not dependent. IsDirty reports the
 * saving object's own dirty flag. SaveAsync sends the update to the backend, together with the
 * client's recently-used tagging flag.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Primary
{
    public class UpdateDataObjectHandler : DataObjectSavingHandlerBase, IDataObjectPrimarySavingHandler
    {

        #region Private Members

        private readonly IBackend _backend;

        private readonly IFeatureSet _featureSet;

        #endregion

        #region Constructors

        public UpdateDataObjectHandler( IBackend backend, IFeatureSet featureSet )
        {
            _backend = backend;
            _featureSet = featureSet;
        }

        #endregion


        #region IDataObjectPrimarySavingHandler Implementation

        public override Task<bool> CanHandleAsync( ICoreDataObject coreDataObject, ISavingDataObject savingDataObject )
        {
            // Dependent objects are excluded even when their Parent is null. Such an object also
            // fails the dependent handler's parent check, so neither update handler takes it.
            return Task.FromResult(!savingDataObject.IsNewDataObject && !( coreDataObject is IDependentCoreDataObject ) );
        }

        public bool IsDirty( ICoreDataObject coreDataObject, ISavingDataObject savingDataObject )
        {
            // An unchanged existing object reports false here.
            return savingDataObject.IsDirty;
        }

        public Task<DataObjectTag> SaveAsync( ICoreDataObject coreDataObject, ISavingDataObject savingDataObject, CancellationToken? cancellationToken )
        {
            // The backend task is returned directly rather than awaited.
            return _backend.UpdateDataObject( savingDataObject, _featureSet.TagAsRecentlyUsed.IsAvailable );
        }

        #endregion

    }
}
