/*
 * List renderer for a table that owns one TableRenderConfiguration and passes that same instance
 * to its header renderer and to every row renderer it creates. Bindings push view-model values
 * into its properties, which write through to the configuration and ask for a redraw or a
 * re-measure through the actions given to SetInvalidateActions. Until those actions are set, or
 * after Dispose clears them, changes are stored with no invalidation.
 */
using System;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Table
{
    public class TableRenderer : IListRenderer, IBindableRenderer, IDisposable
    {
        /// <summary>
        /// Created once and never replaced, so the header and the rows always read the latest
        /// values.
        /// </summary>
        private readonly TableRenderConfiguration _configuration = new TableRenderConfiguration();
        private readonly TableHeaderRenderer _headerRenderer;

        private Action _invalidateDrawingAction;
        private Action _invalidateSizeAction;

        public Color BackgroundColor => Color.Transparent;

        public double? EstimatedItemHeight => 50;
        public IRenderer HeaderRenderer => _headerRenderer;

        public TableRenderer()
        {
            _headerRenderer = new TableHeaderRenderer(_configuration);
        }

        public void SetInvalidateActions(Action invalidateDrawingAction, Action invalidateSizeAction)
        {
            _invalidateDrawingAction = invalidateDrawingAction;
            _invalidateSizeAction = invalidateSizeAction;
        }

        public void CreateBindings(IRendererBindingFactory bindingFactory)
        {
            // Each binding targets a renderer property, so every update runs through the setters
            // below and their invalidation.
            var binding = bindingFactory.CreateBindingSet<TableRenderer, TableViewModel>();

            binding.Bind(r => r.NotifyWidthChangeCommand, vm => vm.NotifyWidthChangeCommand);
            binding.Bind(r => r.DisplayMode, vm => vm.DisplayMode);
            binding.Bind(r => r.Columns, vm => vm.Columns);
            binding.Bind(r => r.ItemSelectedCommand, vm => vm.ItemSelected);
            binding.Bind(r => r.OpenRadialMenuCommand, vm => vm.OpenRadialMenuCommand);
            binding.Bind(r => r.ColumnTappedCommand, vm => vm.ColumnTappedCommand);
            binding.Bind(r => r.CurrentColumnOrdering, vm => vm.CurrentColumnOrdering);
            
            binding.Apply();
        }

        /// <summary>
        /// The item view model is not used; every row renderer reads the shared configuration
        /// instead.
        /// </summary>
        public IRenderer CreateItemRenderer(BaseViewModel listItemViewModel) 
            => new TableRowRenderer(_configuration);

        private void InvalidateDrawing()
        {
            _invalidateDrawingAction?.Invoke();
        }

        private void InvalidateSize()
        {
            _invalidateSizeAction?.Invoke();
        }

        public (bool needsScrollbar, double scrollbarSize) CalculateHorizontalScrollbar(CrossDimension listWidth)
        {
            // Summary mode never reports a horizontal scrollbar, and other modes rely on the
            // header's sum of column widths.
            if (DisplayMode == TableDisplayMode.Summary)
            {
                return (false, 0);
            }
            return _headerRenderer.CalculateHorizontalScrollbar(listWidth);
        }

        public TableDisplayMode DisplayMode
        {
            get => _configuration.DisplayMode;
            set
            {
                // The display mode decides the header height (see the header's Measure), so size
                // is invalidated before drawing.
                _configuration.DisplayMode = value;

                InvalidateSize();
                InvalidateDrawing();
            }
        }
        
        public TableColumns Columns
        {
            get => _configuration.Columns;
            set
            {
                _configuration.Columns = value;

                // Only a redraw is asked for here, not a re-measure, and ColumnsChanged is raised
                // after the configuration already holds the new columns.
                InvalidateDrawing();
                ColumnsChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler ColumnsChanged;

        public int RenderOffset
        {
            get => _configuration.RenderOffset;
            set
            {
                // Setting the current offset again does nothing, so it never asks for a redraw.
                if (_configuration.RenderOffset == value)
                {
                    return;
                }
                _configuration.RenderOffset = value;

                InvalidateDrawing();
            }
        }

        /// <summary>
        /// Commands are stored without any invalidation, because they don't change what is drawn.
        /// </summary>
        public ICommand<CrossDimension> NotifyWidthChangeCommand
        {
            get => _configuration.NotifyWidthChangeCommand;
            set => _configuration.NotifyWidthChangeCommand = value;
        }
        public ICommand ItemSelectedCommand
        {
            get => _configuration.ItemSelectedCommand;
            set => _configuration.ItemSelectedCommand = value;
        }
        public ICommand OpenRadialMenuCommand
        {
            get => _configuration.OpenRadialMenuCommand;
            set => _configuration.OpenRadialMenuCommand = value;
        }
        public ICommand<ITableColumn> ColumnTappedCommand
        {
            get => _configuration.ColumnTappedCommand;
            set => _configuration.ColumnTappedCommand = value;
        }

        public TableColumnOrderingCollection CurrentColumnOrdering
        {
            get => _configuration.CurrentColumnOrdering;
            set
            {
                // Only a redraw: the ordering changes the header arrows, rank numbers and
                // highlight, not the header height.
                _configuration.CurrentColumnOrdering = value;
                InvalidateDrawing();
            }
        }

        /// <summary>
        /// Clears the callbacks so later property changes no longer reach the host; the bindings
        /// and the configuration stay as they are.
        /// </summary>
        public void Dispose()
        {
            _invalidateDrawingAction = null;
            _invalidateSizeAction = null;
        }
    }
}
