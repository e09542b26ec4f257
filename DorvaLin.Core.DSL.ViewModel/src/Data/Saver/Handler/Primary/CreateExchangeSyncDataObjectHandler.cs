/*
 * Primary saving handler that creates a new Exchange-synchronized object through the backend. It
 * is chosen only for objects not yet stored whose type definition has Exchange active. Before the
 * create call, an entry whose start and end both lie in the past is marked to skip notification.
 */
using System.Threading;
using JetBrains.Annotations;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using LorleRix.Backend.Interface;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Util;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Primary
{
    public class CreateExchangeSyncDataObjectHandler : DataObjectSavingHandlerBase, IDataObjectPrimarySavingHandler
    {
        private readonly IBackend _backend;

        public CreateExchangeSyncDataObjectHandler([NotNull] IBackend backend)
        {
            _backend = backend;
        }

        public override bool CanHandle(ICoreDataObject coreDataObject, SavingDataObject savingDataObject)
        {
            return savingDataObject.IsNewDataObject && ExchangeSyncSavingHelpers.IsExchangeObject(coreDataObject);
        }

        public bool IsDirty(ICoreDataObject coreDataObject, SavingDataObject savingDataObject)
        {
            // A new object has never been stored, so it is written even when nothing was changed.
            return true;
        }

        public async Task<DataObjectTag> SaveAsync(ICoreDataObject coreDataObject, SavingDataObject savingDataObject, CancellationToken? cancellationToken)
        {
            ExchangeSyncSavingHelpers.DisableNotificationsIfDataObjectIsInThePast(coreDataObject);
            return await _backend.CreateSyncDataObject(savingDataObject);
        }
    }
}
