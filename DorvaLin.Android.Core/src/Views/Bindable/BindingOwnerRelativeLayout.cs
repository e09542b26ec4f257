/*
 * A RelativeLayout that carries an MvvmCross binding context and clears every binding in it when
 * the view leaves the window, so bound view models stop updating a detached view.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class BindingOwnerRelativeLayout : RelativeLayout, IBindingOwnerView
    {
        /// <summary>
        /// Casts Context to an Activity, so the layout must be created with an Activity context or
        /// reading this property fails with an invalid cast.
        /// </summary>
        public LayoutInflater LayoutInflater => ((global::Android.App.Activity)Context).LayoutInflater;

        public IMvxBindingContext BindingContext { get; set; }

        public BindingOwnerRelativeLayout(Context context) : base(context)
        {
        }

        public BindingOwnerRelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public BindingOwnerRelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected override void OnDetachedFromWindow()
        {
            BindingContext?.ClearAllBindings();
            base.OnDetachedFromWindow();
        }
    }
}
