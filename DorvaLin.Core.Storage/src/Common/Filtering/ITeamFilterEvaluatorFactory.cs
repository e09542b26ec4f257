/*
 * Builds an evaluator asynchronously from a type and a TeamFilter. The evaluator then tests
 * objects synchronously.
 */
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common.Filtering
{
    public interface ITeamFilterEvaluatorFactory
    {
        Task<ITeamFilterEvaluator> CreateAsync(ObjectTypeName objectTypeName, TeamFilter teamFilter);
    }
}
