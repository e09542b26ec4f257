/*
 * Draws the badges of a BadgesViewModel with a BadgesRenderer and binds only the view's visibility
 * to the view model.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Rendering.View;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary.Badges;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget.View;
using Object = Java.Lang.Object;

namespace DorvaLin.Android.Core.Views.Widget.Summary.Badges
{
	[global::DorvaLin.Core.Framework.Widget.View.WidgetViewFor(typeof(BadgesViewModel), FormState.Read)]
	public class BadgesView : BindingOwnerRenderableView, IBindingOwnerWidgetView
	{
		public BadgesView(Context context)
			: base(context)
		{
			// The renderer is set at construction, before any view model is bound.
			Renderer = new BadgesRenderer();
		}

		public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
		{
			// Sets the data context of the inherited binding context instead of creating a new
			// context.
			DataContext = viewModel;

			var set = this.CreateBindingSet<BadgesView, BadgesViewModel>();
			set.Bind(this)
				.For(view => view.Visibility)
				.To(vm => vm.Visibility)
				.WithConversion("Visibility")
				.OneWay();
			set.Apply();
		}
	}
}
