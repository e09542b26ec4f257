/*
 * Shows a captioned block whose content area holds child widgets arranged by a layouter from the
 * view model. The constructor installs an inner container as the block's content. SetBindings then
 * binds the block's style, visibility, caption, disabled state and action button to the view
 * model, and binds the view model's layouter to that container. SetChildren hands children
 * straight to the container, which positions them with the bound layouter.
 */
using System.Collections.Generic;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using Object = System.Object;

namespace DorvaLin.Android.Core.Views.Widget.Layout {
	[WidgetViewFor(typeof(GroupViewModel), FormState.View)]
	public sealed class GroupView : BlockView, IBindingOwnerWidgetView, IChildOwnerWidgetView {
		/// <summary>
		/// Holds the child widgets. It is created once in the constructor and is the target of both
		/// the Layouter binding and SetChildren.
		/// </summary>
		private readonly LayoutableContainerView _layoutableContainerView;


		/// <summary>
		/// Hides the base member and builds a fresh inflater from Context on each read.
		/// </summary>
		public new LayoutInflater LayoutInflater {
			get { return LayoutInflater.From(Context); }
		}

		public IMvxBindingContext BindingContext { get; set; }

		public GroupView(global::Android.Content.Context context) : base(context) {
			_layoutableContainerView = new LayoutableContainerView(Context);
			SetContentView(_layoutableContainerView);
		}

		public void SetBindings(WidgetViewModel viewModel) {
			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

			#region Binding

			var bindingSet = this.CreateBindingSet<GroupView, GroupViewModel>();

			bindingSet.Bind(this)
				.For(view => view.BlockStyle)
				.To(vm => vm.BlockStyle)
				.OneWay();

			bindingSet.Bind(this)
				.For(view => view.Visibility)
				.To(vm => vm.Visibility)
				.WithConversion("Visibility")
				.OneWay();

			bindingSet.Bind(this)
				.For(view => view.Caption)
				.To(vm => vm.Caption)
				.OneWay();

			bindingSet.Bind(this)
				.For(view => view.Disabled)
				.To(vm => vm.Disabled)
				.OneWay();

			// The target here is the inner container, not the group, while the source path still
			// reads from the GroupViewModel.
			bindingSet.Bind(_layoutableContainerView)
				.For(view => view.Layouter)
				.To(vm => vm.Layouter)
				.OneWay();

			// The target is named by a string, so renaming it is not checked by the compiler.
			bindingSet.Bind(this)
				.For("BlockActionButton")
				.To(vm => vm.ActionButton)
				.OneWay();

			bindingSet.Apply();
			#endregion
		}
		/// <summary>
		/// The container arranges these children with whatever layouter the binding has set.
		/// </summary>
		public void SetChildren(IEnumerable<ICrossWidgetView<View>> children) {
			_layoutableContainerView.SetChildren(children);
		}
	}
}
