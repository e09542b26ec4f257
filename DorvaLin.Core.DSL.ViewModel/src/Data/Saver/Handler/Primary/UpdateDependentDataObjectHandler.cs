/*
 * Saves changes to an existing dependent data object by addressing the update through its parent.
 * CanHandleAsync requires the object to be not new, to implement IDependentCoreDataObject and to
 * have a non-null Parent. SaveAsync repeats the dependent and parent checks, then passes the
 * parent's ObjectTypeName and GGUID to the backend with the saving object.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Primary
{
    public class UpdateDependentDataObjectHandler : DataObjectSavingHandlerBase, IDataObjectPrimarySavingHandler
    {

        #region Private Members

        private readonly IBackend _backend;

        #endregion

        #region Constructors

        public UpdateDependentDataObjectHandler( IBackend backend )
        {
            _backend = backend;
        }

        #endregion


        #region IDataObjectPrimarySavingHandler Implementation

        public override Task<bool> CanHandleAsync( ICoreDataObject coreDataObject, ISavingDataObject savingDataObject )
        {
            var dependentCoreDataObject = coreDataObject as IDependentCoreDataObject;

            // The Parent check is needed because the save is routed through the parent's type name
            // and GGUID.
            return Task.FromResult(!savingDataObject.IsNewDataObject && dependentCoreDataObject != null && dependentCoreDataObject.Parent != null );
        }

        public bool IsDirty( ICoreDataObject coreDataObject, ISavingDataObject savingDataObject )
        {
            // Dirty state comes only from the saving object; the parent is not consulted.
            return savingDataObject.IsDirty;
        }

        public async Task<DataObjectTag> SaveAsync( ICoreDataObject coreDataObject, ISavingDataObject savingDataObject, CancellationToken? cancellationToken )
        {
            // The cast is repeated because SaveAsync receives only the base interface.
            var dependentCoreDataObject = coreDataObject as IDependentCoreDataObject;

            // Yields a null tag, without calling the backend, if the object is not dependent or
            // its Parent is null at save time.
            return
                dependentCoreDataObject != null &&
                dependentCoreDataObject.Parent != null
                    ? await _backend.UpdateDependentDataObject( dependentCoreDataObject.Parent.ObjectTypeName,
                        dependentCoreDataObject.Parent.GGUID, savingDataObject )
                    : null;
        }

        #endregion

    }
}
