/*
 * A FrameLayout that owns an MvvmCross binding context and clears all its bindings when it is
 * detached from the window.
 */
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class BindingOwnerFrameLayout : FrameLayout, IBindingOwnerView, IMvxBindingContextOwner
    {
        public LayoutInflater LayoutInflater
        {
            get
            {
                // Needs an Activity as Context; any other Context makes this cast throw.
                return ((Activity)this.Context).LayoutInflater;
            }
        }

        public IMvxBindingContext BindingContext { get; set; }

        public BindingOwnerFrameLayout(Context context)
          : base(context)
        {
        }

        public BindingOwnerFrameLayout(Context context, IAttributeSet attrs)
          : base(context, attrs)
        {
        }

        public BindingOwnerFrameLayout(Context context, IAttributeSet attrs, int defStyleAttr)
          : base(context, attrs, defStyleAttr)
        {
        }

        protected override void OnDetachedFromWindow()
        {
            // Bindings are cleared before the base detach runs and must be set up again if the
            // view is reattached.
            this.BindingContext?.ClearAllBindings();
            base.OnDetachedFromWindow();
        }
    }
}
