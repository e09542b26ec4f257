/*
 * Declares creating, reading and deleting sales lists, each with an optional cancellation token.
 * Creating returns a SalesListTag, while reading and deleting address a list by object type name
 * and GUID.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Opportunity;

namespace LorleRix.Backend.Interface
{
    public interface ISalesManagementBackend
    {
        Task<SalesListTag> CreateSalesList(ISalesList salesList, CancellationToken? cancellationToken = null);

        Task<ISalesList> GetSalesList(ObjectTypeName objectTypeName, GUID guid, CancellationToken? cancellationToken = null);

        Task DeleteSalesList(ObjectTypeName objectTypeName, GUID guid, CancellationToken? cancellationToken = null);
    }
}
