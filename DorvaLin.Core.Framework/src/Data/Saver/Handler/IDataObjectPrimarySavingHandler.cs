/*
 * A saving handler that checks whether an object is dirty and saves it, returning the resulting
 * DataObjectTag; the cancellation token may be null.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Saver.Handler
{
    public interface IDataObjectPrimarySavingHandler : IDataObjectSavingHandler
    {
        bool IsDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject);

        Task<DataObjectTag> SaveAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject, CancellationToken? cancellationToken);
    }
}
