/*
 * Keeps one renderer for each supported chart type, each built with its own fixed ratios, and
 * drives whichever one the current data asks for. Callers set CanvasWidth, CanvasHeight and
 * ChartData, and each setter pushes the new value into all four renderers so they share one size
 * and one data reference. Render then reads ChartData.ChartType and calls DrawChart on the
 * matching renderer. The getters are private, so these values can only be read back inside this
 * class.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Chart;
using DorvaLin.Core.Drawing.Interface;

namespace DorvaLin.Core.Drawing.Chart
{
    /// <summary>
    /// Fans each setting out to all four chart renderers and draws with the one chosen by the chart
    /// type.
    /// </summary>
    public class ChartRenderer
    {
        /// <summary>
        /// The renderers are built once in the constructor and reused for every Render call, so the
        /// setters always update the same instances.
        /// </summary>
        private readonly BarChartRenderer _barChartRenderer;
        private readonly FunnelChartRenderer _funnelChartRenderer;
        private readonly PieChartRenderer _pieChartRenderer;
        private readonly DonutChartRenderer _donutChartRenderer;
        /// <summary>
        /// These fields hold the values most recently sent to the renderers.
        /// </summary>
        private double _canvasWidth;
        private double _canvasHeight;
        private ChartData _chartData;

        public double CanvasWidth
        {
            // Reads come from the backing field; a set also copies the value into every renderer
            // so they stay in step.
            private get { return _canvasWidth; }
            set
            {
                _canvasWidth = value;
                _barChartRenderer.CanvasWidth = _canvasWidth;
                _funnelChartRenderer.CanvasWidth = _canvasWidth;
                _pieChartRenderer.CanvasWidth = _canvasWidth;
                _donutChartRenderer.CanvasWidth = _canvasWidth;
            }
        }

        public double CanvasHeight
        {
            private get { return _canvasHeight; }
            set
            {
                _canvasHeight = value;
                _barChartRenderer.CanvasHeight = _canvasHeight;
                _funnelChartRenderer.CanvasHeight = _canvasHeight;
                _pieChartRenderer.CanvasHeight = _canvasHeight;
                _donutChartRenderer.CanvasHeight = _canvasHeight;
            }
        }

        /// <summary>
        /// A null value is passed on to every renderer as well, and it makes Render return before
        /// any renderer is used.
        /// </summary>
        public ChartData ChartData
        {
            private get { return _chartData; }
            set
            {
                _chartData = value;
                _barChartRenderer.ChartData = _chartData;
                _funnelChartRenderer.ChartData = _chartData;
                _pieChartRenderer.ChartData = _chartData;
                _donutChartRenderer.ChartData = _chartData;
            }
        }

        /// <summary>
        /// The bar, funnel and donut ratios are fixed here, and no public member of this class can
        /// change them afterwards.
        /// </summary>
        public ChartRenderer()
        {
            // Initialisers run before any property setter, so these copies are 0 and the real
            // sizes arrive only when the public setters are called.
            _barChartRenderer = new BarChartRenderer
                                {
                                    ItemPaddingRatio = 0.05,
                                    CanvasWidth = CanvasWidth,
                                    CanvasHeight = CanvasHeight
                                };

            _pieChartRenderer = new PieChartRenderer
                                {
                                    CanvasWidth = CanvasWidth,
                                    CanvasHeight = CanvasHeight
                                };

            _donutChartRenderer = new DonutChartRenderer
                                  {
                                      CanvasWidth = CanvasWidth,
                                      CanvasHeight = CanvasHeight,
                                      InnerDiameterRatio = 0.5
                                  };

            // None of these initialisers reads another renderer, so the order of creation has no
            // effect.
            _funnelChartRenderer = new FunnelChartRenderer
            {
                ItemPaddingRatio = 0.01,
                CanvasWidth = CanvasWidth,
                CanvasHeight = CanvasHeight
            };
        }

        /// <summary>
        /// Call this only after the setters have run, because the chosen renderer works from its
        /// own copies of the size and data, not from this class.
        /// </summary>
        public void Render(INGraphicsCanvas canvas)
        {
            // Without data nothing is drawn; a chart type matching no case also draws nothing.
            if (ChartData == null)
            {
                return;
            }
            // The renderer for each chart type keeps the settings it was last given, so switching
            // types between calls needs no extra setup.
            switch (ChartData.ChartType)
            {
                case DSL.Model.Widget.Definition.Chart.GroupedValuesChartType.BAR:
                    _barChartRenderer.DrawChart(canvas);
                    break;
                case DSL.Model.Widget.Definition.Chart.GroupedValuesChartType.FUNNEL:
                    _funnelChartRenderer.DrawChart(canvas);
                    break;
                case DSL.Model.Widget.Definition.Chart.GroupedValuesChartType.PIE:
                    _pieChartRenderer.DrawChart(canvas);
                    break;
                case DSL.Model.Widget.Definition.Chart.GroupedValuesChartType.PIE_DONUT:
                    _donutChartRenderer.DrawChart(canvas);
                    break;
            }
        }
    }
}
