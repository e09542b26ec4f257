/*
 * Converts query JSON into domain objects: a team filter, which also needs the object type, a
 * general filter, and orderings read from an array.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.Model.Definition
{
    public interface IQueryLoader
    {
        TeamFilter LoadTeamFilter(JObject jsonTeamFilter, ObjectType objectType);

        IQueryFilter LoadFilter(JObject jsonFilter);

        IEnumerable<IQueryOrdering> LoadOrderBy(JArray jsonOrderBy);
    }
}
