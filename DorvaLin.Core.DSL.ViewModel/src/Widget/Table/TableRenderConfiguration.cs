/*
 * Mutable state shared by reference between the table renderer, which fills it from view-model
 * bindings, and the header and row renderers, which read it while measuring, drawing and handling
 * taps.
 */
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Table
{
    public class TableRenderConfiguration
    {
        public TableDisplayMode DisplayMode { get; set; }
        public TableColumns Columns { get; set; }
        public int RenderOffset { get; set; }
        public ICommand<CrossDimension> NotifyWidthChangeCommand { get; set; }
        public ICommand ItemSelectedCommand { get; set; }
        public ICommand OpenRadialMenuCommand { get; set; }
        public ICommand<ITableColumn> ColumnTappedCommand { get; set; }
        public TableColumnOrderingCollection CurrentColumnOrdering { get; set; }
    }
}
