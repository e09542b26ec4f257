/*
 * Abstract base for grid views that own an MvvmCross binding context and clear all its bindings
 * when they leave the window; subclasses must use the three-argument constructor.
 */
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public abstract class BindingOwnerGridView : BindableGridView, IBindingOwnerView, IMvxBindingContextOwner
    {
        public LayoutInflater LayoutInflater
        {
            get
            {
                // Throws InvalidCastException unless Context is an Activity.
                return ((Activity)this.Context).LayoutInflater;
            }
        }

        public IMvxBindingContext BindingContext { get; set; }

        protected BindingOwnerGridView(Context context, IAttributeSet attrs, int defStyleAttr)
          : base(context, attrs, defStyleAttr)
        {
        }

        protected override void OnDetachedFromWindow()
        {
            // A null binding context is skipped; otherwise every binding is cleared before the
            // base detach.
            IMvxBindingContext bindingContext = this.BindingContext;
            if (null != bindingContext)
                bindingContext.ClearAllBindings();
            base.OnDetachedFromWindow();
        }
    }
}
