/*
 * Shows a grouped value chart with a caption, and a placeholder text used when there is no chart
 * data. GroupedValueChartView inflates its layout, gives the chart canvas a fixed height below the
 * caption, and in SetBindings binds the canvas, caption and placeholder to the view model.
 * ChartCanvas keeps the bound ChartData. On each draw it hands that data and the canvas size to a
 * ChartRenderer, which paints through an NGraphics canvas wrapper. The canvas and the placeholder
 * both take their visibility from IsChartDataAvailable, the placeholder through an inverted
 * conversion.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using DorvaLin.Android.Core.Platform;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Drawing.Chart;
using DorvaLin.Core.DSL.ViewModel.Widget.Chart;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using Cirrious.MvvmCross.Binding.BindingContext;
using Android.Views;

namespace DorvaLin.Android.Core.Views.Widget.Chart
{
	[Register("DorvaLin.Android.Core.Views.Widget.Chart.ChartCanvas")]
	public class ChartCanvas : View
	{
		private ChartRenderer _chartRenderer;

		private ChartData _chartData;
		public ChartData ChartData
		{
			get
			{
				return _chartData;
			}
			set
			{
				_chartData = value;
				// PostInvalidate queues a redraw and may be called off the UI thread, so new
				// ChartData from the binding appears on the next OnDraw.
				PostInvalidate();
			}
		}

		public ChartCanvas(Context context) : base(context)
		{
			Init();
		}

		public ChartCanvas(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Init();
		}

		public ChartCanvas(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			Init();
		}

		private void Init()
		{
			NGraphicsPlatform.Initialize();
			_chartRenderer = new ChartRenderer();
		}

		protected override void OnDraw(global::Android.Graphics.Canvas canvas)
		{
			base.OnDraw(canvas);

			// The renderer gets the current data and the canvas's pixel size on every draw, so a
			// change of data or size needs no other hook.
			_chartRenderer.ChartData = ChartData;
			_chartRenderer.CanvasWidth = canvas.Width;
			_chartRenderer.CanvasHeight = canvas.Height;

			var ngraphicsCanvas = new NGraphicsCanvas(canvas, Context);
			_chartRenderer.Render(ngraphicsCanvas);
		}
	}

	[WidgetViewFor(typeof(GroupedValueChartViewModel))]
	public sealed class GroupedValueChartView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView
	{
		private readonly TextView _caption;
		private readonly TextView _noDataPlaceholder;
		private ChartCanvas _chartCanvas;

		public GroupedValueChartView(Context context) : base(context)
		{
			var view = Inflate(Context, Resource.Layout.Widget_Chart, this);

			_caption = view.FindViewById<TextView>(Resource.Id.chartViewCaption);
			_noDataPlaceholder = view.FindViewById<TextView>(Resource.Id.noDataPlaceholder);

			InitChartCanvas(view);
		}

		private void InitChartCanvas(View view)
		{
			_chartCanvas = view.FindViewById<ChartCanvas>(Resource.Id.chartView);

			// Dimensions.ChartCanvasHeight is given in points and converted to pixels for the
			// layout height.
			var canvasHeightInPixel = Context.ConvertPointsToPixels(Dimensions.ChartCanvasHeight);

			var layoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, canvasHeightInPixel);
			// Places the canvas under the caption in the relative layout.
			layoutParams.AddRule(LayoutRules.Below, Resource.Id.chartViewCaption);
			_chartCanvas.LayoutParameters = layoutParams;
		}

		public void SetBindings(WidgetViewModel viewModel)
		{
			BindingContext = new MvxBindingContext(viewModel);

			var bindingSet = this.CreateBindingSet<GroupedValueChartView, GroupedValueChartViewModel>();
			bindingSet.Bind(_chartCanvas)
					  .For(v => v.ChartData)
					  .To(vm => vm.ChartData)
					  .OneWay();

			bindingSet.Bind(_chartCanvas)
					  .For(v => v.Visibility)
					  .To(vm => vm.IsChartDataAvailable)
					  .WithConversion("Visibility")
					  .OneWay();

			bindingSet.Bind(_caption)
					  .For(caption => caption.Text)
					  .To(vm => vm.Caption)
					  .OneWay();

			bindingSet.Bind(_caption)
					  .For(textView => textView.Visibility)
					  .To(vm => vm.Caption)
					  .WithConversion("VisibilityString");

			bindingSet.Bind(_noDataPlaceholder)
					  .For(placeholder => placeholder.Text)
					  .To(vm => vm.NoDataExistsText)
					  .OneWay();

			bindingSet.Bind(_noDataPlaceholder)
					  .For(placeholder => placeholder.Visibility)
					  .To(vm => vm.IsChartDataAvailable)
					  .WithConversion("InvertedVisibility")
					  .OneWay();

			bindingSet.Apply();
		}
	}
}
