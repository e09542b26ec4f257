/*
 * Hosts a metric widget: the constructor installs a MetricRenderer as the view's renderer, and
 * SetBindings makes the widget's view model the data context and ties this view's visibility to
 * the model's Visibility, one way.
 */
using Android.Content;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Core.DSL.ViewModel.Widget.Metric;
using DorvaLin.Android.Core.Rendering.View;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Metric
{
	[WidgetViewFor(typeof(MetricViewModel))]
	public class MetricView : BindingOwnerRenderableView, IBindingOwnerWidgetView
	{
		public MetricView(Context context) : base(context)
		{
			Renderer = new MetricRenderer();
		}

		public void SetBindings(WidgetViewModel viewModel)
		{
			// The data context is set first because the binding set below resolves its paths
			// against it.
			DataContext = viewModel;
			var set = this.CreateBindingSet<MetricView, MetricViewModel>();
			set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
			set.Apply();
		}
	}
}
