/*
 * Reads one field of the data object in an OpenSQL tree. FieldName is the node's Value, and
 * TableName is stored alongside it.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
    public class OpenSqlTableFieldNode : OpenSqlNodeBase
    {
        #region Public properties
        
        public override OpenSqlNodeType NodeType
        {
            get { return OpenSqlNodeType.TableField; }
        }

        public string TableName { get; }
        
        public string FieldName => Value;

        #endregion


        #region Constructor

        public OpenSqlTableFieldNode(string sql, IEnumerable<IOpenSqlNode> children, string tableName, string fieldName)
            : base(sql, children, fieldName)
        {
            TableName = tableName;
        }

        #endregion



        public override object Evaluate(IDataObject dataObject)
        {
            // The stored string is converted to a FieldName so the same lookup rules as in the
            // comparison filters apply.
            FieldName fieldName = this.FieldName;
            object fieldValue;

            // Tries the name as written, then its unqualified form. If neither exists the result
            // is null, so IS NULL also matches a missing field.
            if (!dataObject.TryGetField(fieldName, out fieldValue))
            {
                var unqualifiedFieldName = fieldName.GetUnqualifiedFieldName();
                if (!dataObject.TryGetField(unqualifiedFieldName, out fieldValue))
                {
                    fieldValue = null;
                }
            }

            return fieldValue;
        }

        public override IQueryFilter Clone()
        {
            return new OpenSqlTableFieldNode(Sql, CloneChildren(), TableName, FieldName);
        }
    }
}
