/*
 * Declares storing and removing sales lists and recalculating opportunity positions, on top of the
 * inherited ResetDatabase.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.Common.DatabaseHandler
{
    public interface ISalesListDatabaseHandler : IDatabaseHandler
    {
        Task StoreSalesList(IEnumerable<ISyncSalesListBase> syncSalesListBases);
        Task RemoveSalesList(IEnumerable<OpenSyncSalesTag> salesTags);
        /// <summary>
        /// newValue is a decimal paired with changedField. addressGuid defaults to null, and
        /// cancellationToken defaults to a null token.
        /// </summary>
        Task<DataObjectList> RecalculateOpportunityPositions(IDataObjectList opportunityPositions, decimal newValue, FieldName changedField, GUID addressGuid = null, CancellationToken? cancellationToken = default(CancellationToken?));
    }
}
