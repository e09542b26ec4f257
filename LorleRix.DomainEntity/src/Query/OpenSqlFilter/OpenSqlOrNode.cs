/*
 * Combines child conditions of an OpenSQL tree with OR, evaluating them lazily from first to last.
 */
using System.Collections.Generic;
using System.Linq;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
    public class OpenSqlOrNode : OpenSqlNodeBase
    {
        public override OpenSqlNodeType NodeType
        {
            get { return OpenSqlNodeType.Or; }
        }

        public OpenSqlOrNode(string sql, IEnumerable<IOpenSqlNode> children)
            : base(sql, children)
        {

        }

        public override object Evaluate(IDataObject dataObject)
        {
			// Stops at the first true, so later children are neither evaluated nor type-checked. A
			// non-bool result before that throws, and no children at all yields false.
			foreach (var evaluationResult in Children.Select(child => child.Evaluate(dataObject)))
			{
				if (!(evaluationResult is bool))
				{
					throw new OpenSqlEvaluationException(
						$"Non-bool child value \"{evaluationResult}\" in {NodeType}.");
				}

				if ((bool)evaluationResult)
				{
					return true;
				}
			}

	        return false;
        }

        public override IQueryFilter Clone()
        {
            return new OpenSqlOrNode(Sql, CloneChildren());
        }
    }
}
