/*
 * Immutable description of one column: its caption, the field it shows, whether that field comes
 * from the database, and an optional width; every value is set once in the constructor and never
 * changes.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data
{
    public class ColumnConfiguration
    {
        public string Caption { get; }
        public FieldName FieldName { get; }
        public bool IsDatabaseField { get; }
        /// <summary>
        /// Null when the caller gives no width, since the constructor parameter defaults to null.
        /// </summary>
        public int? Width { get; }

        public ColumnConfiguration(string caption,
                                   FieldName fieldName,
                                   bool isDatabaseField,
                                   int? width = null)
        {
            Caption = caption;
            FieldName = fieldName;
            IsDatabaseField = isDatabaseField;
            Width = width;
        }
    }
}
