/*
 * Primary saving handler that updates an already stored Exchange-synchronized object through the
 * backend. It is the counterpart of the create handler, chosen for existing objects whose type has
 * Exchange active, and it saves only when the saving object is dirty.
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
    public class UpdateExchangeSyncDataObjectHandler : DataObjectSavingHandlerBase, IDataObjectPrimarySavingHandler
    {
        private readonly IBackend _backend;

        public UpdateExchangeSyncDataObjectHandler([NotNull] IBackend backend)
        {
            _backend = backend;
        }

        public override bool CanHandle(ICoreDataObject coreDataObject, SavingDataObject savingDataObject)
        {
            return !savingDataObject.IsNewDataObject && ExchangeSyncSavingHelpers.IsExchangeObject(coreDataObject);
        }

        public bool IsDirty(ICoreDataObject coreDataObject, SavingDataObject savingDataObject)
        {
            // Unlike the create handler, an unchanged existing object is not written.
            return savingDataObject.IsDirty;
        }

        public async Task<DataObjectTag> SaveAsync(ICoreDataObject coreDataObject, SavingDataObject savingDataObject, CancellationToken? cancellationToken)
        {
            // Entries lying wholly in the past are marked to skip notification before the update
            // call.
            ExchangeSyncSavingHelpers.DisableNotificationsIfDataObjectIsInThePast(coreDataObject);
            return await _backend.UpdateSyncDataObject(savingDataObject);
        }
    }
}
