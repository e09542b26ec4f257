/*
 * Hosts a chart view that picks a renderer per chart type and forwards measuring, drawing and taps
 * to it. Setting ChartData creates and caches the renderer for its type on first use, hands the
 * data to every cached renderer and invalidates the size, as the other setters do. Measure and
 * Draw show the message instead of the chart whenever it is visible and non-empty, and exceptions
 * from the chart renderer are logged rather than passed on.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using VelreRa.Logging;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Widget.Definition.Chart;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Chart.Renderers
{
	public class ChartRenderer : ViewRendererBase, IBindableRenderer, ITapInteractiveRenderer
	{
		protected static readonly ILogger Logger = LogManager.Get<ChartRenderer>();

		/// <summary>
		/// Renderers are created lazily, one per type; a type without a renderer is stored as null,
		/// which callers treat as nothing to render.
		/// </summary>
		private readonly Dictionary<GroupedValuesChartType, ChartRendererBase> _renderers = new Dictionary<GroupedValuesChartType, ChartRendererBase>();
		private readonly CrossFont _messageFont = CrossFont.Create((CrossFontSize)18);

		private ChartData _chartData;
		private bool _chartDataVisible;
		private string _message;
		private bool _messageVisible;

		public override Color BackgroundColor => Colors.ChartBackgroundColor;

		public ChartData ChartData
		{
			private get => _chartData;
			set
			{
				_chartData = value;

				if (value != null)
				{
					CreateRenderer(value.ChartType);
				}

				// Renderers for types no longer shown also get the new data, so switching back
				// reuses one with current data; null entries are skipped.
				foreach (ChartRendererBase renderer in _renderers.Values)
				{
					if (renderer != null)
					{
						renderer.ChartData = value;
					}
				}

				InvalidateSize();
			}
		}

		public bool ChartDataVisible
		{
			private get => _chartDataVisible;
			set
			{
				_chartDataVisible = value;
				InvalidateSize();
			}
		}

		public string Message
		{
			get => _message;
			set
			{
				_message = value;
				InvalidateSize();
			}
		}

		public bool MessageVisible
		{
			get => _messageVisible;
			set
			{
				_messageVisible = value;
				InvalidateSize();
			}
		}
		public ICommand<ChartDataItem> ChartItemTappedCommand { get; set; }

		private void CreateRenderer(GroupedValuesChartType chartType)
		{
			// A type seen before keeps its existing entry, including a null one.
			if (_renderers.ContainsKey(chartType))
			{
				return;
			}

			switch (chartType)
			{
				case GroupedValuesChartType.BAR:
					_renderers[chartType] = new BarChartRenderer();
					break;

				case GroupedValuesChartType.PIE:
					_renderers[chartType] = new PieChartRenderer();
					break;

				case GroupedValuesChartType.PIE_DONUT:
					_renderers[chartType] = new DonutChartRenderer { InnerDiameterRatio = 0.5 };
					break;

				case GroupedValuesChartType.FUNNEL:
					_renderers[chartType] = new FunnelChartRenderer();
					break;

				default:
					_renderers[chartType] = null;
					break;
			}
		}

		public void CreateBindings(IRendererBindingFactory bindingFactory)
		{
			IRendererBindingSet<ChartRenderer, GroupedValuesChartViewModel> bindingSet = bindingFactory.CreateBindingSet<ChartRenderer, GroupedValuesChartViewModel>();

			bindingSet.Bind(renderer => renderer.Message, viewModel => viewModel.NoDataExistsText);
			bindingSet.Bind(renderer => renderer.MessageVisible, viewModel => viewModel.NoDataExistsTextVisible);
			bindingSet.Bind(renderer => renderer.ChartData, viewModel => viewModel.ChartData);
			bindingSet.Bind(renderer => renderer.ChartDataVisible, viewModel => viewModel.ChartDataVisible);
			bindingSet.Bind(renderer => renderer.ChartItemTappedCommand, viewModel => viewModel.ChartItemTappedCommand);

			bindingSet.Apply();
		}

		public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
		{
			// Without a definite width the view takes no space; the message too needs chart data
			// of a supported type before it is measured.
			if (ChartData == null || sizeSpec.WidthSpec.Unspecified || !_renderers.TryGetValue(ChartData.ChartType, out ChartRendererBase renderer) || renderer == null)
			{
				return CrossSize.Empty;
			}

			if (MessageVisible && !string.IsNullOrEmpty(Message))
			{
				// The message takes the full available width and as much height as its wrapped
				// text needs.
				double height = measuringCanvas.MeasureText(Message, _messageFont, sizeSpec.WidthSpec.Dimension).Height;
				return new CrossSize(sizeSpec.WidthSpec.Dimension, height);
			}

			if (ChartDataVisible)
			{
				try
				{
					// On failure the error is logged and the method falls through to an empty
					// size.
					return renderer.MeasureChart(measuringCanvas, sizeSpec);
				}
				catch (Exception exception)
				{
					Logger.Error("Failed measuring chart.", exception);
				}
			}

			return CrossSize.Empty;
		}

		public override void Draw(ICrossCanvas canvas)
		{
			// Uses the same gate as Measure, except that an empty canvas, rather than an
			// unspecified width, stops drawing.
			if (ChartData == null || canvas.Size.IsEmpty || !_renderers.TryGetValue(ChartData.ChartType, out ChartRendererBase renderer) || renderer == null)
			{
				return;
			}

			if (MessageVisible && !string.IsNullOrEmpty(Message))
			{
				canvas.DrawText(
					Message,
					new CrossRect(CrossPoint.Origin, canvas.Size),
					_messageFont,
					Colors.ChartDarkTextColor,
					CrossTextHorizontalAlignment.Center,
					CrossTextVerticalAlignment.Middle,
					CrossTextOptions.WordWrap);
				// Returning here keeps the chart from being drawn beneath the message.
				return;
			}

			if (ChartDataVisible)
			{
				try
				{
					renderer.DrawChart(canvas);
				}
				catch (Exception exception)
				{
					Logger.Error("Failed drawing chart.", exception);
				}
			}
		}

		public void OnTapped(CrossPoint location)
		{
			// Taps are not gated on MessageVisible or ChartDataVisible; only missing data or a
			// missing renderer stops them.
			if (ChartData == null || !_renderers.TryGetValue(ChartData.ChartType, out ChartRendererBase renderer) || renderer == null)
			{
				return;
			}

			// A null result means the point hit no item, so no command runs.
			ChartDataItem foundItem = renderer.FindItem(location);

			if (foundItem == null)
			{
				return;
			}

			ChartItemTappedCommand?.Execute(foundItem);
		}
	}
}
