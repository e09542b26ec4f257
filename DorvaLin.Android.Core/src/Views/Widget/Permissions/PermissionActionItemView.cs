/*
 * An image button for one permission action: SetBindings sets its drawable from the view model's
 * Icon and wires clicks to OnTap, and detaching from the window clears those bindings.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Microsoft.Maui.Graphics;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using View = Android.Views.View;
using IMvxBindingContext = Cirrious.MvvmCross.Binding.BindingContext.IMvxBindingContext;

namespace DorvaLin.Android.Core.Views.Widget.Permissions
{
	public class PermissionActionItemView : ImageView, IBindingOwnerView
	{
		public IMvxBindingContext BindingContext { get; set; }

		/// <summary>
		/// No XML attributes are passed, so the look comes from the
		/// PermissionActionItemStyleAttribute theme attribute.
		/// </summary>
		public PermissionActionItemView(Context context) : base(context, null, Resource.Attribute.PermissionActionItemStyleAttribute)
		{
		}

		public virtual void SetBindings(PermissionActionItemViewModel viewModel)
		{
			BindingContext = new MvxBindingContext(viewModel);

			var bindingSet = this.CreateBindingSet<PermissionActionItemView, PermissionActionItemViewModel>();

			// No binding mode is given here, so the default mode for this target applies.
			bindingSet.Bind(this)
				.For("DrawableName")
				.To(vm => vm.Icon);

			bindingSet.Bind(this)
				.For(nameof(Click))
				.To(item => item.OnTap)
				.OneWay();

			bindingSet.Apply();
		}

		protected override void OnDetachedFromWindow()
		{
			// Bindings are cleared before the base detach; a view reattached to a window stays
			// unbound until SetBindings is called again.
			BindingContext?.ClearAllBindings();
			base.OnDetachedFromWindow();
		}
	}
}
