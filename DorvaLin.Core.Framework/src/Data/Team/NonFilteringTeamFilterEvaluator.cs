/*
 * Acts as a team filter evaluator whose check returns true for every data object.
 */
using DorvaLin.Core.Storage.Common.Filtering;
using LorleRix.DomainEntity;
using ITeamFilterEvaluator = DorvaLin.Core.Storage.Common.Filtering.ITeamFilterEvaluator;

namespace DorvaLin.Core.Framework.Data.Team
{
    class NonFilteringTeamFilterEvaluator : ITeamFilterEvaluator
    {
        /// <summary>
        /// Never reads the argument, so null passes too.
        /// </summary>
        public bool Evaluate(IDataObject dataObject)
        {
            return true; // default implementation of filter.
        }
    }
}
