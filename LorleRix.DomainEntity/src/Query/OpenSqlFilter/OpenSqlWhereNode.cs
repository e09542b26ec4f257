/*
 * Holds a WHERE clause of an OpenSQL tree with its children.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
    public class OpenSqlWhereNode : OpenSqlNodeBase
    {
        public override OpenSqlNodeType NodeType
        {
            get { return OpenSqlNodeType.Where; }
        }

        public OpenSqlWhereNode(string sql, IEnumerable<IOpenSqlNode> children) : base(sql, children)
        {

        }

        /// <summary>
        /// Returns false without evaluating its children, so a tree whose root is this node matches
        /// no object in memory.
        /// </summary>
        public override object Evaluate(IDataObject dataObject)
        {
            return false;
        }

        public override IQueryFilter Clone()
        {
            return new OpenSqlWhereNode(Sql, CloneChildren());
        }
    }
}
