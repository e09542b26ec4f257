/*
 * Renders one table row bound to a TableItemViewModel. On every Measure, Draw and HitTest it picks
 * the summary or columns layout from the configuration's DisplayMode. Bindings copy the values,
 * icon, overlay name, navigation flag and deactivated flag from the view model. The columns layout
 * uses one static renderer that holds no row state. The summary layout uses a per-row renderer
 * created lazily, because it keeps the rectangles computed in Measure for Draw and HitTest to
 * read. Overlay icons are resolved by name through a shared cache, and a hit on a row icon reports
 * the radial menu area.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;
using CrossFont = DorvaLin.Core.Framework.Common.Drawing.CrossFont;
using CrossFontSize = DorvaLin.Core.Framework.Common.Drawing.CrossFontSize;
using CrossTextHorizontalAlignment = DorvaLin.Core.Framework.Common.Drawing.CrossTextHorizontalAlignment;
using CrossTextVerticalAlignment = DorvaLin.Core.Framework.Common.Drawing.CrossTextVerticalAlignment;
using CrossPoint = DorvaLin.Core.Framework.Common.Geometry.CrossPoint;
using CrossRect = DorvaLin.Core.Framework.Common.Geometry.CrossRect;
using CrossSize = DorvaLin.Core.Framework.Common.Geometry.CrossSize;
using CrossSizeSpec = DorvaLin.Core.Framework.Common.Geometry.CrossSizeSpec;
using CrossTextOptions = DorvaLin.Core.Framework.Common.Drawing.CrossTextOptions;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Table
{
    public class TableRowRenderer : ViewRendererBase, IBindableRenderer, IHitTestingRenderer
    {
        /// <summary>
        /// Shared across all rows and keyed by resource name, so each overlay image is loaded once;
        /// this class never removes entries.
        /// </summary>
        private static readonly Dictionary<string, ICrossImage> OverlayIconCache = new Dictionary<string, ICrossImage>();
        /// <summary>
        /// One instance serves every row because the columns renderer keeps no per-row fields.
        /// </summary>
        private static readonly TableRowColumnsRenderer ColumnsRenderer = new TableRowColumnsRenderer();

        /// <summary>
        /// Its DisplayMode is read on each call, so the row follows a mode change without being
        /// rebuilt.
        /// </summary>
        private readonly TableRenderConfiguration _configuration;

        /// <summary>
        /// Created on the first summary Measure or Draw and kept afterwards, because it stores the
        /// layout rectangles from its last Measure.
        /// </summary>
        private TableRowSummaryRenderer _summaryRenderer;
        private string _overlayIcon;
        private bool _deactivated;

        public ITableRowValues Values { get; set; }
        public ICrossImage Icon { get; set; }
        public bool NavigatesForward { get; set; }

        public override Base.Resource.Color BackgroundColor => Base.Resource.Color.Transparent;

        public string OverlayIcon
        {
            get { return _overlayIcon; }
            // Changing the overlay or deactivated state requests a redraw; the Values, Icon and
            // NavigatesForward setters do not.
            set { _overlayIcon = value; InvalidateDrawing(); }
        }

        public bool Deactivated
        {
            get { return _deactivated; }
            set { _deactivated = value; InvalidateDrawing(); }
        }

        public TableRowRenderer(TableRenderConfiguration configuration)
        {
            _configuration = configuration;
        }



        /// <summary>
        /// Binds the five renderer properties one-to-one to view model properties of the same
        /// names; Apply runs only after every Bind has been registered.
        /// </summary>
        public void  CreateBindings(IRendererBindingFactory bindingFactory)
        {
            IRendererBindingSet<TableRowRenderer, TableItemViewModel> bindingSet = bindingFactory.CreateBindingSet<TableRowRenderer, TableItemViewModel>();

            bindingSet.Bind(r => r.Values, vm => vm.Values);
            bindingSet.Bind(r => r.Icon, vm => vm.Icon);
            bindingSet.Bind(r => r.OverlayIcon, vm => vm.OverlayIcon);
            bindingSet.Bind(r => r.NavigatesForward, vm => vm.NavigatesForward);
            bindingSet.Bind(r => r.Deactivated, vm => vm.Deactivated);

            bindingSet.Apply();
        }

        /// <summary>
        /// Summary rows get a content-dependent height and columns rows a fixed height; any other
        /// mode yields an empty size.
        /// </summary>
        public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
        {
            var mode = _configuration.DisplayMode;

            if (mode == TableDisplayMode.Summary)
            {
                if (_summaryRenderer == null)
                {
                    _summaryRenderer = new TableRowSummaryRenderer();
                }

                return _summaryRenderer.Measure(measuringCanvas, sizeSpec, Values, Icon, NavigatesForward);
            }

            if (mode == TableDisplayMode.Columns)
            {
                return ColumnsRenderer.Measure(measuringCanvas, sizeSpec);
            }

            return CrossSize.Empty;
        }

        public override void Draw(ICrossCanvas canvas)
        {
            // Nothing is drawn until binding has supplied the row values.
            if (Values == null)
            {
                return;
            }

            (var overlayIcon, var overlayIconTransparency) = GetOverlayIcon();

            var mode = _configuration.DisplayMode;

            // Summary Renderer
            if (mode == TableDisplayMode.Summary)
            {
                if (_summaryRenderer == null)
                {
                    _summaryRenderer = new TableRowSummaryRenderer();
                }

                // The summary renderer draws from the rectangles of its last Measure. On a
                // renderer that was never measured, all of them are null and nothing appears.
                _summaryRenderer.Draw(canvas, Values, Icon, overlayIcon, overlayIconTransparency, Deactivated);
            }
            else if (mode == TableDisplayMode.Columns)
            {
                // NavigatesForward decides whether the columns layout reserves and draws the
                // arrow.
                ColumnsRenderer.Draw(canvas, Values, _configuration, overlayIcon, overlayIconTransparency, NavigatesForward, Deactivated);
            }
        }

        public RendererHitTestResult HitTest(CrossPoint location)
        {
            bool isIconLocation = false;
            var mode = _configuration.DisplayMode;

            if (mode == TableDisplayMode.Summary)
            {
                // Before any summary Measure or Draw the summary renderer is null, so the hit test
                // reports no icon.
                isIconLocation = _summaryRenderer?.IsRowIconLocation(location) ?? false;
            }
            else if (mode == TableDisplayMode.Columns)
            {
                isIconLocation = ColumnsRenderer?.IsRowIconLocation(_configuration, location) ?? false;
            }

            if (isIconLocation)
            {
                // An icon hit maps to the radial menu custom area; every other point counts as
                // rendered content.
                return RendererHitTestResult.CreateCustomArea(RendererCustomAreaIds.ListRadialMenu);
            }

            return new RendererHitTestResult(RendererAreaType.RenderedContent);
        }
        
        /// <summary>
        /// Null or empty names give no image and zero opacity. The in-progress name is drawn with
        /// the "overlay_offline_available" image at 0.7 opacity, and any other name loads its own
        /// image at full opacity. The in-progress state therefore shares a cache entry with the
        /// available state.
        /// </summary>
        private (ICrossImage crossImage, float opacity) GetOverlayIcon()
        {
            if (string.IsNullOrEmpty(OverlayIcon))
            {
                return (null, 0f);
            }

            string iconName = IsFavorizationInProgressIcon(OverlayIcon) ? "overlay_offline_available" : OverlayIcon;
            float opacity = IsFavorizationInProgressIcon(OverlayIcon) ? 0.7f : 1f;

            ICrossImage crossImage;

            if (OverlayIconCache.TryGetValue(iconName, out crossImage))
            {
                return (crossImage, opacity);
            }

            crossImage = CrossImage.FromResource(iconName);
            // The cached entry lets later rows with the same name skip loading the resource again.
            OverlayIconCache[iconName] = crossImage;

            return (crossImage, opacity);
        }

        private bool IsFavorizationInProgressIcon(string iconName)
        {
            return "overlay_offline_favorization_in_progress".Equals(iconName);
        }
    }
}
