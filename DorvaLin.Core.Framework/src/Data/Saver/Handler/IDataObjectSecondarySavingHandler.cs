/*
 * A second kind of saving handler that returns no tag from SaveAsync, can clear its dirty state,
 * and states whether it needs an up-to-date etag and whether the etag changes after it saves.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Saver.Handler
{
    public interface IDataObjectSecondarySavingHandler : IDataObjectSavingHandler
    {
        bool RequiresUpToDateEtag { get; }
        bool EtagChangesAfterSaving { get; }

        bool IsDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject);
        void ClearDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject);

        Task SaveAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject, CancellationToken? cancellationToken);
    }
}
