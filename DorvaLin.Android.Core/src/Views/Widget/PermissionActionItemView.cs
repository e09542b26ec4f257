/*
 * An image view that shows a permission action's icon and forwards taps to it through MvvmCross
 * bindings. SetBindings creates a binding context for the given view model and binds the drawable
 * name and the click. Detaching from the window clears those bindings.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Android.Core.Views.Bindable;

namespace DorvaLin.Android.Core.Views.Widget
{
    public class PermissionActionItemView : ImageView, IBindingOwnerView, IMvxLayoutInflater
    {
        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// Casts Context to an Activity, so this throws when the view was created with a context
        /// that is not an activity.
        /// </summary>
        public LayoutInflater LayoutInflater => ((global::Android.App.Activity)Context).LayoutInflater;

        #region Init

        public PermissionActionItemView(Context context) : 
            base(context, null, Resource.Attribute.PermissionActionItemStyleAttribute)
        {
        }

        #endregion

        #region Binding

        public virtual void SetBindings(PermissionActionItemViewModel viewModel)
        {
            BindingContext = new Cirrious.MvvmCross.Binding.Droid.BindingContext.MvxAndroidBindingContext(Context, this, viewModel);

            var bindingSet = this.CreateBindingSet<PermissionActionItemView, PermissionActionItemViewModel>();

            bindingSet.Bind(this).For("DrawableName").To(vm => vm.Icon);
            // OneWay: the view model's OnTap is pushed into the view's Click, and nothing flows
            // back.
            bindingSet.Bind(this).For("Click").To(item => item.OnTap).OneWay();

            bindingSet.Apply();
        }

        #endregion

        #region Event Handling

        protected override void OnDetachedFromWindow()
        {
            // Bindings are not restored on reattach; SetBindings has to be called again.
            BindingContext?.ClearAllBindings();

            base.OnDetachedFromWindow();
        }

        #endregion
    }
}
