/*
 * Table column contract with caption, width and sortability, plus per-row methods that decide
 * between icon and text and fetch either from the row's values.
 */
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Table
{
    public interface ITableColumn
    {
        string Caption { get; }
        CrossDimension Width { get; }
        bool Sortable { get; }

        bool GetIsIcon(ITableRowValues rowValues);
        string GetRowValue(ITableRowValues rowValues);
        ICrossImage GetRowIcon(ITableRowValues rowValues);
        /// <summary>
        /// Returns a column like this one but with the given width.
        /// </summary>
        ITableColumn Clone(CrossDimension newWidth);
    }
}
