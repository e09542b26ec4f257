/*
 * Declares one asynchronous call that loads a HierarchicalLinkParentList for a source object given
 * its type and GUID.
 */
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common.DatabaseHandler
{
    public interface ILinkHierarchyDatabaseHandler
    {
        Task<HierarchicalLinkParentList> LoadLinkHierarchyAsync(
            ObjectTypeName sourceObjectTypeName, GUID sourceGuid);

    }
}
