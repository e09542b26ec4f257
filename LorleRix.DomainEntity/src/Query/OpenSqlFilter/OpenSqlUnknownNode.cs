/*
 * Holds a node whose type is given only by NodeTypeName, together with its SQL text, value and
 * children, so the tree can still be cloned.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
    public class OpenSqlUnknownNode : OpenSqlNodeBase
    {
        public override OpenSqlNodeType NodeType
        {
            get { return OpenSqlNodeType.Unknown; }
        }

        public string NodeTypeName { get; }

        public OpenSqlUnknownNode(string nodeTypeName, string sql, IEnumerable<IOpenSqlNode> children, string value)
            : base(sql, children, value)
        {
            NodeTypeName = nodeTypeName;
        }


        public override object Evaluate(IDataObject dataObject)
        {
            // Always throws. Through IsSatisfiedBy this is logged and the object does not match.
            throw new OpenSqlEvaluationException("Unsupported node type " + NodeTypeName);
        }

        public override IQueryFilter Clone()
        {
            return new OpenSqlUnknownNode(NodeTypeName, Sql, CloneChildren(), Value);
        }
    }
}
