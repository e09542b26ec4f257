/*
 * Represents a table reference in an OpenSQL tree. The table name is kept in Value and the alias
 * separately, and Clone passes both back.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
    public class OpenSqlTableNode : OpenSqlNodeBase
    {
        public string Alias { get; }

        public override OpenSqlNodeType NodeType
        {
            get { return OpenSqlNodeType.Table; }
        }

        public OpenSqlTableNode(string sql, IEnumerable<IOpenSqlNode> children, string tableName, string alias)
            : base(sql, children, tableName)
        {
            Alias = alias;
        }

        /// <summary>
        /// Returns false for any object, so this node never matches on its own.
        /// </summary>
        public override object Evaluate(IDataObject dataObject)
        {
            return false;
        }

        public override IQueryFilter Clone()
        {
            return new OpenSqlTableNode(Sql, CloneChildren(), Value, Alias);
        }
    }
}
