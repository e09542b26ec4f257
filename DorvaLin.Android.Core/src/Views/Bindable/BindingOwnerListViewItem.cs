/*
 * A list row that owns an externally assigned MvvmCross binding context and exposes its data
 * context; BindableListView raises its item events only for rows of this type.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Views.Bindable
{
    [Register("dorvaLin.android.core.views.bindables.BindingOwnerListViewItem")]
    public class BindingOwnerListViewItem : 
        LinearLayout, IBindingOwnerAdapterItem, IBindingOwnerView, IMvxBindingContextOwner
    {
        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get
            {
                // Reads through BindingContext with no null check, so a context must be assigned
                // before DataContext is read.
                return BindingContext.DataContext;
            }
            set
            {
                // Writes are dropped while no binding context is assigned.
                if (null != BindingContext)
                    BindingContext.DataContext = value;
            }
        }

        /// <summary>
        /// Only the XML constructor is provided, so the row is created by inflating a layout.
        /// </summary>
        public BindingOwnerListViewItem(Context context, IAttributeSet attrs)
          : base(context, attrs)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Bindings are cleared before the context reference is dropped, so they stop
                // updating the disposed view.
                this.ClearAllBindings();
                this.BindingContext = (IMvxBindingContext)null;
            }
            base.Dispose(disposing);
        }
    }
}
