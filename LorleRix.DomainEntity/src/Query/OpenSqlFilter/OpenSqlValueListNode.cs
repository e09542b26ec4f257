/*
 * Groups child expressions of an OpenSQL tree into a list of values.
 */
using System.Collections.Generic;
using System.Linq;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
    public class OpenSqlValueListNode : OpenSqlNodeBase
    {
        public override OpenSqlNodeType NodeType
        {
            get { return OpenSqlNodeType.ValueList; }
        }

        public OpenSqlValueListNode(string sql, IEnumerable<IOpenSqlNode> children)
            : base(sql, children)
        {

        }

        public override object Evaluate(IDataObject dataObject)
        {
            // Evaluates every child at once into a new list of objects. Used by itself as a filter
            // this never matches, since the result is not a bool.
            return Children.Select(node => node.Evaluate(dataObject)).ToList();
        }

        public override IQueryFilter Clone()
        {
            return new OpenSqlValueListNode(Sql, CloneChildren());
        }
    }
}
