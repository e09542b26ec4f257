/*
 * Holds a team filter part of an OpenSQL tree with a table name and an optional value, both copied
 * by Clone.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
	public class OpenSqlTeamFilterNode : OpenSqlNodeBase
	{
		public override OpenSqlNodeType NodeType
		{
			get { return OpenSqlNodeType.TeamFilter; }
		}

        public string TableName { get; }


        public OpenSqlTeamFilterNode(string sql, IEnumerable<IOpenSqlNode> children, string tableName, string value = null)
            : base(sql, children, value)
        {
            TableName = tableName;
        }

        /// <summary>
        /// Always false in memory, so no object is matched through this node.
        /// </summary>
        public override object Evaluate(IDataObject dataObject)
        {
            return false;
        }

        public override IQueryFilter Clone()
        {
            return new OpenSqlTeamFilterNode(Sql, CloneChildren(), TableName, Value);
        }
    }
}
