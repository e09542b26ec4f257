/*
 * Stands for a NULL literal in an OpenSQL tree and evaluates to null for every object.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
    public class OpenSqlNullNode : OpenSqlNodeBase
    {
        public override OpenSqlNodeType NodeType
        {
            get { return OpenSqlNodeType.Null; }
        }

        public OpenSqlNullNode(string sql, IEnumerable<IOpenSqlNode> children)
            : base(sql, children)
        {

        }

        /// <summary>
        /// Under a Not or Or node this result makes evaluation throw. On its own, IsSatisfiedBy
        /// reads it as no match.
        /// </summary>
        public override object Evaluate(IDataObject dataObject)
        {
            return null;
        }

        public override IQueryFilter Clone()
        {
            return new OpenSqlNullNode(Sql, CloneChildren());
        }
    }
}
