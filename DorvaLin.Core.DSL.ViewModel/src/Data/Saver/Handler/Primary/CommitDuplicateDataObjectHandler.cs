/*
 * Commits a pending duplication of a data object and reports the committed copy's type name, GUID
 * and ETag as the save result. It is chosen only when the core object is flagged as a duplicate.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Handler.Duplication;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Primary
{
    public class CommitDuplicateDataObjectHandler : DataObjectSavingHandlerBase, IDataObjectPrimarySavingHandler
    {
        public override Task<bool> CanHandleAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
        {
            // Selection depends only on the duplication flag, so the saving object's own state
            // plays no part here.
            return Task.FromResult(coreDataObject.Duplication.IsDuplicate);
        }

        public bool IsDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
        {
            // A duplicate always needs committing, so the handler never reports itself as clean.
            return true;
        }

        public async Task<DataObjectTag> SaveAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject, CancellationToken? cancellationToken)
        {
            try
            {
                // A null token becomes the default token, which never signals cancellation.
                var result = await coreDataObject.Duplication.CommitAsync(cancellationToken.GetValueOrDefault());
                return new DataObjectTag(result.ObjectType.Name, result.GGUID, result.ETag);
            }
            // Tunnel backend exceptions
            catch (CoreDataObjectDuplicationException e) when (e.InnerException is BackendException backendException)
            {
                // The wrapped backend error is thrown in place of the duplication wrapper, so
                // callers see the same exception type as from other backend saves.
                throw backendException;
            }
        }
    }
}
