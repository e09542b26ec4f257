/*
 * Shows a vertical stack of controls that a view model supplies as factory functions. SetBindings
 * ties the view model's ControlFactories to the property of the same name, and each new value
 * makes UpdateControls discard the current children and build new ones from the factories. The
 * constructor fixes the spacing and the vertical direction, so every rebuild keeps the same
 * arrangement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Controls.Panel;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using Object = System.Object;

namespace DorvaLin.Android.Core.Views.Widget.Layout {
	[WidgetViewFor(typeof(ControlContainerViewModel), FormState.View)]
	public sealed class ControlContainerView : StackPanelControl, IBindingOwnerWidgetView {

		public LayoutInflater LayoutInflater { get; }

		public IMvxBindingContext BindingContext { get; set; }

		/// <summary>
		/// Reading this gives null. Only the setter does work, and it is what the one-way binding
		/// writes to.
		/// </summary>
		public IEnumerable<Func<ICrossControl>> ControlFactories {
			get { return null; }
			set { UpdateControls(value); }
		}

		public ControlContainerView(Context context) : base(context) {
			ItemSpacing = (float)Dimensions.ControlContainerItemSpacing;
			Orientation = LayoutOrientation.Vertical;
		}

		public void SetBindings(WidgetViewModel viewModel) {
			// The binding context must be set before the binding set is created, because the set
			// resolves its sources through this owner's context.
			BindingContext = new MvxBindingContext(viewModel);

			var bindingSet = this.CreateBindingSet<ControlContainerView, ControlContainerViewModel>();

			bindingSet.Bind(this).For(view => view.ControlFactories).To(vm => vm.ControlFactories).OneWay();

			bindingSet.Apply();
		}


		private void UpdateControls(IEnumerable<Func<ICrossControl>> controlFactories) {
			 // Each call replaces all children, so an empty or null collection leaves the panel
			 // empty.
			 RemoveAllViews();

			(controlFactories ?? Enumerable.Empty<Func<ICrossControl>>())
				.Select(controlFactory => controlFactory?.Invoke()).OfType<View>()
				.ToList().ForEach(view => this.AddViewInLayout(view, -1, new ViewGroup.LayoutParams(-2, -2), true));
			
			
			// Children were added with layout requests suppressed (the last argument true), so a
			// single request here lays out the whole batch. For example, three factories where one
			// is null and one returns a non-View object add exactly one child: null results and
			// non-View results are dropped by OfType, and each added view is appended (index -1)
			// with wrap-content width and height (-2).
			RequestLayout();
		}


	}
}
