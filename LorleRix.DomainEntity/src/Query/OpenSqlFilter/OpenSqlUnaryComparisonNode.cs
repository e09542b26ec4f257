/*
 * Applies IS NULL or IS NOT NULL, held as text in Value, to the result of its single child in an
 * OpenSQL tree.
 */
using System;
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
    public class OpenSqlUnaryComparisonNode : OpenSqlNodeBase
    {
        public override OpenSqlNodeType NodeType
        {
            get { return OpenSqlNodeType.UnaryComparison; }
        }

        public string Operator
        {
            get { return Value; }
        }

        public OpenSqlUnaryComparisonNode(string sql, IEnumerable<IOpenSqlNode> children, string value) 
            : base(sql, children, value)
        {
        }

        public override object Evaluate(IDataObject dataObject)
        {
            if (Children.Count != 1)
            {
                throw new OpenSqlEvaluationException(
                    $"Invalid number of children {Children.Count} in {NodeType}.");
            }

            var fieldValue = Children[0].Evaluate(dataObject);

            // The operator is compared after ToUpperInvariant, so "is null" matches too, but the
            // words must be separated by exactly one space; any other text throws.
            switch (Operator.ToUpperInvariant())
            {
                case "IS NULL":
                    // A missing field read through OpenSqlTableFieldNode evaluates to null, so it
                    // counts as IS NULL.
                    return fieldValue == null;

                case "IS NOT NULL":
                    return fieldValue != null;

                default:
                    throw new OpenSqlEvaluationException($"Unknown operator {Operator} in {NodeType}.");
            }
        }

        public override IQueryFilter Clone()
        {
            return new OpenSqlUnaryComparisonNode(Sql, CloneChildren(), Value);
        }
    }
}
