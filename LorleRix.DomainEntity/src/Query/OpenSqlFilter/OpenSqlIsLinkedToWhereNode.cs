/*
 * Holds an IsLinkedToWhere part of an OpenSQL tree with its SQL text and children, which Clone
 * copies deeply.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
    public class OpenSqlIsLinkedToWhereNode : OpenSqlNodeBase
    {
        public override OpenSqlNodeType NodeType
        {
            get { return OpenSqlNodeType.IsLinkedToWhere; }
        }


        public OpenSqlIsLinkedToWhereNode(string sql, IEnumerable<IOpenSqlNode> children)
            : base(sql, children)
        {
            
        }

        
        /// <summary>
        /// Not evaluated in memory: the result is always false, so IsSatisfiedBy rejects every
        /// object.
        /// </summary>
        public override object Evaluate(IDataObject dataObject)
        {
            return false;
        }


        public override IQueryFilter Clone()
        {
            return new OpenSqlIsLinkedToWhereNode(Sql, CloneChildren());
        }
    }
}
