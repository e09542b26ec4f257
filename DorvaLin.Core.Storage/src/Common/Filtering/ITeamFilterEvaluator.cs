/*
 * Declares a synchronous boolean test applied to one data object.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common.Filtering
{
    public interface ITeamFilterEvaluator
    {
        bool Evaluate(IDataObject dataObject);
    }
}
