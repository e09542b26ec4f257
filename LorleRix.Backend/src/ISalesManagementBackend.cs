/*
 * Declares asynchronous create, read and delete operations for sales lists. Create takes the list
 * itself and returns a SalesListTag, while get and delete address a list by object type name and
 * GUID.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Opportunity;

namespace LorleRix.Backend
{
    /// <summary>
    /// Defines operations on sales service (e.g. order house search)
    /// </summary>
    public interface ISalesManagementBackend
    {
        Task<SalesListTag> CreateSalesList(ISalesList salesList, CancellationToken? cancellationToken = null);

        Task<ISalesList> GetSalesList(ObjectTypeName objectTypeName, GUID guid, CancellationToken? cancellationToken = null);

        Task DeleteSalesList(ObjectTypeName objectTypeName, GUID guid, CancellationToken? cancellationToken = null);
    }
}
