/*
 * Negates the boolean result of exactly one child node of an OpenSQL tree.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
    public class OpenSqlNotNode : OpenSqlNodeBase
    {
        public override OpenSqlNodeType NodeType
        {
            get { return OpenSqlNodeType.Not; }
        }

        /// <summary>
        /// Clone passes cloned children to this constructor, so the copy has the same single child.
        /// </summary>
        public OpenSqlNotNode(string sql, IEnumerable<IOpenSqlNode> children) : base(sql, children)
        {

        }

        public override object Evaluate(IDataObject dataObject)
        {
            // Zero children or several children throw. A non-bool child result also throws,
            // including null from an OpenSqlNullNode, so no SQL-style unknown value passes through
            // the negation.
            if (Children.Count != 1)
            {
                throw new OpenSqlEvaluationException(
                    $"Invalid number of children {Children.Count} in {NodeType}.");
            }

            var evaluationResult = Children[0].Evaluate(dataObject);

            if (!(evaluationResult is bool))
            {
                throw new OpenSqlEvaluationException(
                    $"Non-bool child value \"{evaluationResult}\" in {NodeType}.");
            }

            return !(bool) evaluationResult;
        }


        public override IQueryFilter Clone()
        {
            return new OpenSqlNotNode(Sql, CloneChildren());
        }
    }
}
