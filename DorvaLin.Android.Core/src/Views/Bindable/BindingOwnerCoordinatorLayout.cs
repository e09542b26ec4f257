/*
 * A CoordinatorLayout that owns an MvvmCross binding context, so bindings can be attached to it
 * from code, and all of them are cleared when the view leaves the window.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Views.Bindable
{
    /// <summary>
    /// Register gives the class its Java-side name, which layout XML can use to inflate it.
    /// </summary>
    [Register("dorvaLin.android.core.views.bindables.BindingOwnerCoordinatorLayout")]
    public class BindingOwnerCoordinatorLayout : AndroidX.CoordinatorLayout.Widget.CoordinatorLayout, IBindingOwnerView, IMvxBindingContextOwner
    {
        public LayoutInflater LayoutInflater
        {
            get
            {
                // Casts Context to Activity, so it throws InvalidCastException when the view was
                // created with any other Context.
                return ((Activity)this.Context).LayoutInflater;
            }
        }

        public IMvxBindingContext BindingContext { get; set; }

        public BindingOwnerCoordinatorLayout(Context context)
          : base(context)
        {
        }

        public BindingOwnerCoordinatorLayout(Context context, IAttributeSet attrs)
          : base(context, attrs)
        {
        }

        public BindingOwnerCoordinatorLayout(
          Context context,
          IAttributeSet attrs,
          int defStyleAttr)
          : base(context, attrs, defStyleAttr)
        {
        }

        public override void OnDetachedFromWindow()
        {
            IMvxBindingContext bindingContext = this.BindingContext;
            // Bindings are cleared on every detach; a view attached again needs its bindings
            // created anew.
            if (null != bindingContext)
                bindingContext.ClearAllBindings();
            base.OnDetachedFromWindow();
        }
    }
}
