/*
 * Column that shows one field of each row as display text, and as a checkmark icon when the field
 * is Boolean and its value is true. Width can be set only inside the assembly, and Clone builds an
 * equal column with a new width.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Table
{
    public class TableFieldValueColumn : ITableFieldColumn
    {
        /// <summary>
        /// Loaded once and shared by every instance of this column type.
        /// </summary>
        private static readonly ICrossImage CheckmarkIcon = CrossImage.FromResource("control_checkmark");

        public FieldName FieldName { get; }
        public string Caption { get; }
        public CrossDimension Width { get; internal set; }
        public bool Sortable { get; }

        public TableFieldValueColumn(FieldName fieldName, string caption, bool sortable, CrossDimension width)
        {
            FieldName = fieldName;
            Caption = caption ?? string.Empty;
            Width = width;
            Sortable = sortable;
        }
        
        /// <summary>
        /// Returns false when the row has no definition for the field, so an unknown field is
        /// handled as text.
        /// </summary>
        public bool GetIsIcon(ITableRowValues rowValues)
        {
            var fieldDefinition = rowValues.GetFieldDefinition(FieldName);
            if (fieldDefinition == null)
            {
                return false;
            }

            return fieldDefinition.FieldType == FieldType.Boolean;
        }

        public string GetRowValue(ITableRowValues rowValues)
        {
            // A missing display value becomes an empty string, so callers never get null text.
            return rowValues.GetFieldDisplayValue(FieldName) ?? string.Empty;
        }

        public ICrossImage GetRowIcon(ITableRowValues rowValues)
        {
            if (GetIsIcon(rowValues))
            {
                // Null and false both fall through to the final return of null, so only a true
                // value shows the checkmark.
                if (rowValues.GetFieldValue<bool?>(FieldName) == true)
                {
                    return CheckmarkIcon;
                }
            }
            return null;
        }

        public ITableColumn Clone(CrossDimension newWidth)
        {
            return new TableFieldValueColumn(FieldName, Caption, Sortable, newWidth);
        }
    }

}
