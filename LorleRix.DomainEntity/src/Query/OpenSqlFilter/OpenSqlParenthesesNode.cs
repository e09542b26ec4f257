/*
 * Wraps a single child expression of an OpenSQL tree and returns that child's result unchanged.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
    public class OpenSqlParenthesesNode : OpenSqlNodeBase
    {
        public override OpenSqlNodeType NodeType
        {
            get { return OpenSqlNodeType.Parentheses; }
        }

        public OpenSqlParenthesesNode(string sql, IEnumerable<IOpenSqlNode> children)
            : base(sql, children)
        {

        }

        public override object Evaluate(IDataObject dataObject)
        {
            // Exactly one child is required. The result is not checked for being a bool, so a
            // number or null inside parentheses passes through to the parent.
            if (Children.Count != 1)
            {
                throw new OpenSqlEvaluationException(
                    $"Invalid number of children {Children.Count} in {NodeType}.");
            }

            return Children[0].Evaluate(dataObject);
        }

        public override IQueryFilter Clone()
        {
            return new OpenSqlParenthesesNode(Sql, CloneChildren());
        }
    }
}
