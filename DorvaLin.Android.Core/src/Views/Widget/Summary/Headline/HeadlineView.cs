/*
 * Holds two headline views. HeadlineView is a layout container whose visibility and Layouter come
 * from a HeadlineViewModel, and whose bindings are cleared when it leaves the window.
 * HeadlineTitleView draws the title with a HeadlineTitleRenderer and binds only its visibility.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Rendering.View;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary.Headline;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget.View;
using IMvxBindingContext = Cirrious.MvvmCross.Binding.BindingContext.IMvxBindingContext;

namespace DorvaLin.Android.Core.Views.Widget.Summary.Headline
{
	[global::DorvaLin.Core.Framework.Widget.View.WidgetViewFor(typeof(HeadlineViewModel), FormState.Read)]
	public sealed class HeadlineView : LayoutableContainerView, IBindingOwnerWidgetView, IChildOwnerWidgetView
	{
		public IMvxBindingContext BindingContext { get; set; }

		public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

		public HeadlineView(Context context) : base(context)
		{
		}

		public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
		{
			// A new context on each call, built around the given view model.
			BindingContext = new MvxBindingContext(viewModel);

			var bindingSet = this.CreateBindingSet<HeadlineView, HeadlineViewModel>();

			bindingSet.Bind(this)
				.For(view => view.Visibility)
				.To(vm => vm.Visibility)
				.WithConversion("Visibility")
				.OneWay();

			// Layouter is taken from the view model one way; the view never pushes changes back.
			bindingSet.Bind(this)
				.For(view => view.Layouter)
				.To(vm => vm.Layouter)
				.OneWay();

			bindingSet.Apply();
		}

		protected override void OnDetachedFromWindow()
		{
			// Here the base detach runs first and the bindings are cleared after it; a reattached
			// view stays unbound until SetBindings runs again.
			base.OnDetachedFromWindow();

			BindingContext?.ClearAllBindings();
		}
	}

	[global::DorvaLin.Core.Framework.Widget.View.WidgetViewFor(typeof(HeadlineTitleViewModel), FormState.Read)]
	public class HeadlineTitleView : BindingOwnerRenderableView, IBindingOwnerWidgetView
	{
		public HeadlineTitleView(Context context): base(context)
		{
			// The renderer is set at construction, before any view model is bound.
			Renderer = new HeadlineTitleRenderer();
		}

		public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
		{
			// Sets the inherited context's data context rather than creating a new context.
			DataContext = viewModel;

			var set = this.CreateBindingSet<HeadlineTitleView, HeadlineTitleViewModel>();
			// Names the Visibility target by string, which binds the same property as the lambda
			// form used in HeadlineView.
			set.Bind(this)
				.For(nameof(Visibility))
				.To(vm => vm.Visibility)
				.WithConversion("Visibility")
				.OneWay();
			set.Apply();
		}
	}
}
