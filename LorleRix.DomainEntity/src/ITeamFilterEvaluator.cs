/*
 * Asynchronously narrows a set of data objects of one type according to a team filter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LorleRix.DomainEntity
{
    public interface ITeamFilterEvaluator
    {
        Task<IEnumerable<IDataObject>> FilterDataObjects(ObjectTypeName objectTypeName, IEnumerable<IDataObject> dataObjects, TeamFilter teamFilter);
    }
}
