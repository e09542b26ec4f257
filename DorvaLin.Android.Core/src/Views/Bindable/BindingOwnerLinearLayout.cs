/*
 * A LinearLayout, registered under a Java name for use in layout XML, that owns an MvvmCross
 * binding context and clears all its bindings on detach.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Views.Bindable
{
    [Register("dorvaLin.android.core.views.bindables.BindingOwnerLinearLayout")]
    public class BindingOwnerLinearLayout : LinearLayout, IBindingOwnerView, IMvxBindingContextOwner
    {
        public LayoutInflater LayoutInflater
        {
            get
            {
                // Works only when the view's Context is an Activity; otherwise the cast throws.
                return ((Activity)this.Context).LayoutInflater;
            }
        }

        public IMvxBindingContext BindingContext { get; set; }

        public BindingOwnerLinearLayout(Context context)
          : base(context)
        {
        }

        public BindingOwnerLinearLayout(Context context, IAttributeSet attrs)
          : base(context, attrs)
        {
        }

        public BindingOwnerLinearLayout(Context context, IAttributeSet attrs, int defStyleAttr)
          : base(context, attrs, defStyleAttr)
        {
        }

        protected override void OnDetachedFromWindow()
        {
            // Clearing happens on every detach, so bindings made once at creation do not survive a
            // later reattach.
            this.BindingContext?.ClearAllBindings();
            base.OnDetachedFromWindow();
        }
    }
}
