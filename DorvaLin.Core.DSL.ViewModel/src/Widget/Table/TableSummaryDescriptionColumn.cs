/*
 * Table column that shows each row's description as text, under a localized description heading.
 * It never reports an icon and is not sortable. Its width is fixed at construction, and Clone
 * makes a new instance with another width.
 */
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Table
{
    public class TableSummaryDescriptionColumn : ITableColumn
    {
        public string Caption => Strings.FieldTitleDescription;
        public CrossDimension Width { get; }
        public bool Sortable => false;
        
        public TableSummaryDescriptionColumn(CrossDimension width)
        {
            Width = width;
        }

        #region Row Access

        public bool GetIsIcon(ITableRowValues rowValues)
        {
            return false;
        }

        public string GetRowValue(ITableRowValues rowValues)
        {
            // A null description becomes an empty string, which the columns renderer leaves
            // undrawn.
            return rowValues.Description ?? string.Empty;
        }

        public ICrossImage GetRowIcon(ITableRowValues rowValues)
        {
            return null;
        }

        /// <summary>
        /// Only the width changes; the heading and the row access come from the type itself.
        /// </summary>
        public ITableColumn Clone(CrossDimension newWidth)
        {
            return new TableSummaryDescriptionColumn(newWidth);
        }

        #endregion
    }
}
