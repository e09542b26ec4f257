/*
 * Column that shows each row's own icon and never any text, and it is not sortable unless a
 * subclass overrides Sortable. Without an explicit width, it uses the list icon size plus the left
 * cell padding.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Table
{
    public class TableIconColumn : ITableColumn
    {
        public string Caption { get; }
        public CrossDimension Width { get; }
        public virtual bool Sortable => false;

        public TableIconColumn(string caption)
            : this(caption, Dimensions.ListIconSize + Dimensions.TableCellLeftPadding)
        {
        }
        
        public TableIconColumn(string caption, CrossDimension width)
        {
            Caption = caption ?? string.Empty;
            Width = width;
        }

        /// <summary>
        /// Every row counts as an icon cell, so the text value below is always empty and the row's
        /// own icon is returned instead.
        /// </summary>
        public bool GetIsIcon(ITableRowValues rowValues)
        {
            return true;
        }

        public string GetRowValue(ITableRowValues rowValues)
        {
            return string.Empty;
        }

        public ICrossImage GetRowIcon(ITableRowValues rowValues)
        {
            return rowValues.Icon;
        }

        /// <summary>
        /// The copy keeps the caption and takes only the new width.
        /// </summary>
        public ITableColumn Clone(CrossDimension newWidth)
        {
            return new TableIconColumn(Caption, newWidth);
        }
    }
}
