/*
 * Holds a numeric literal from an OpenSQL tree as text in Value and parses it on each evaluation.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
    public class OpenSqlNumberNode : OpenSqlNodeBase
    {
        public override OpenSqlNodeType NodeType
        {
            get { return OpenSqlNodeType.Number; }
        }

        public OpenSqlNumberNode(string sql, IEnumerable<IOpenSqlNode> children, string value)
            : base(sql, children, value)
        {

        }

        public override object Evaluate(IDataObject dataObject)
        {
            int i;
            // Only values that int.TryParse accepts succeed: "42" gives 42, while "1.5",
            // "3000000000" or a null value throw.
            if (int.TryParse(Value, out i))
            {
                return i;
            }

            throw new OpenSqlEvaluationException($"Invalid number value {Value} in {NodeType}");
        }


        public override IQueryFilter Clone()
        {
            return new OpenSqlNumberNode(Sql, CloneChildren(), Value);
        }
    }
}
