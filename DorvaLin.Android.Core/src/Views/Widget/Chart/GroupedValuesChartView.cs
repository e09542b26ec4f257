/*
 * Shows a grouped-values chart as a block whose content area is a renderable view drawn by a chart
 * renderer. SetBindings first binds the block's visibility, style and caption to the view model
 * one way. It then hands the same view model to the renderable view as its data context, so the
 * chart draws from it.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Chart;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Chart
{
	[WidgetViewForAttribute(typeof(GroupedValuesChartViewModel))]
	public sealed class GroupedValuesChartView : BlockView, IBindingOwnerWidgetView
	{
		private readonly Rendering.View.BindingOwnerRenderableView _renderableView;


		public LayoutInflater LayoutInflater => LayoutInflater.From(Context);
		public Cirrious.MvvmCross.Binding.BindingContext.IMvxBindingContext BindingContext { get; set; }

		public GroupedValuesChartView(Context context) : base(context)
		{
			// The renderer is attached here and the renderable view becomes the block content, so
			// it already exists when SetBindings gives it data.
			_renderableView = new Rendering.View.BindingOwnerRenderableView(context)
			{
				Renderer = new DorvaLin.Core.DSL.ViewModel.Widget.Chart.Renderers.ChartRenderer()
			};
			SetContentView(_renderableView);
		}

		public void SetBindings(WidgetViewModel viewModel)
		{
			BindingContext = new Cirrious.MvvmCross.Binding.BindingContext.MvxBindingContext(viewModel);
			var set = this.CreateBindingSet<GroupedValuesChartView, GroupedValuesChartViewModel>();

			set.Bind(this)
				.For(view => view.Visibility)
				.To(vm => vm.Visibility)
				.WithConversion("Visibility")
				.OneWay();

			set.Bind(this)
				.For(view => view.BlockStyle)
				.To(vm => vm.BlockStyle)
				.OneWay();

			set.Bind(this)
				.For(view => view.Caption)
				.To(vm => vm.Caption)
				.OneWay();

			set.Apply();

			// The renderable view gets the whole view model directly, after Apply and outside the
			// binding set.
			_renderableView.DataContext = viewModel;
		}
	}
}
