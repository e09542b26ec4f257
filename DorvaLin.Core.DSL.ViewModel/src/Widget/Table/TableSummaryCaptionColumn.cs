/*
 * Table column that shows each row's caption as text, under a localized caption heading. It never
 * reports an icon and is not sortable. Its width is fixed at construction, and Clone makes a new
 * instance with another width.
 */
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Table
{
    public class TableSummaryCaptionColumn : ITableColumn
    {
        public string Caption => Strings.FieldTitleCaption;
        public CrossDimension Width { get; }
        public bool Sortable => false;
        
        public TableSummaryCaptionColumn(CrossDimension width)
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
            // A null caption becomes an empty string, which the columns renderer leaves undrawn.
            return rowValues.Caption ?? string.Empty;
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
            return new TableSummaryCaptionColumn(newWidth);
        }

        #endregion
    }
}
