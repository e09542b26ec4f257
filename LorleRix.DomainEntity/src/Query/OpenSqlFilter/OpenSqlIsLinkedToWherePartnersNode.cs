/*
 * Holds an IsLinkedToWherePartners part of an OpenSQL tree, keeping its SQL text and cloned
 * children.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
    public class OpenSqlIsLinkedToWherePartnersNode : OpenSqlNodeBase
    {
        public override OpenSqlNodeType NodeType
        {
            get { return OpenSqlNodeType.IsLinkedToWherePartners; }
        }


        public OpenSqlIsLinkedToWherePartnersNode(string sql, IEnumerable<IOpenSqlNode> children)
            : base(sql, children)
        {

        }


        /// <summary>
        /// Returns false for every object without looking at its children, so an in-memory match
        /// through this node never succeeds.
        /// </summary>
        public override object Evaluate(IDataObject dataObject)
        {
            return false;
        }


        public override IQueryFilter Clone()
        {
            return new OpenSqlIsLinkedToWherePartnersNode(Sql, CloneChildren());
        }
    }
}
