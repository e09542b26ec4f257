/*
 * An abstract ViewGroup base with the same binding ownership as the relative layout variant: it
 * exposes the hosting Activity's inflater and clears all bindings when detached from the window.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public abstract class BindingOwnerViewGroup : ViewGroup, IBindingOwnerView
    {
        public LayoutInflater LayoutInflater => ((global::Android.App.Activity)Context).LayoutInflater;

        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// Lets the Android runtime wrap an existing Java instance; handleOwnership says who
        /// releases the JNI reference.
        /// </summary>
        protected BindingOwnerViewGroup(IntPtr handle, JniHandleOwnership handleOwnership) : base(handle, handleOwnership)
        {
        }

        protected BindingOwnerViewGroup(Context context) : base(context)
        {
        }

        protected BindingOwnerViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected BindingOwnerViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected override void OnDetachedFromWindow()
        {
            // BindingContext is only assigned from outside, so it may still be null here; bindings
            // are cleared before the base detach runs.
            BindingContext?.ClearAllBindings();
            base.OnDetachedFromWindow();
        }
    }
}
