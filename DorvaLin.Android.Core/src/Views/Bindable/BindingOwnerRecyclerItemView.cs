/*
 * A row view for recycler lists that creates its own MvvmCross binding context and keeps it for
 * its whole life; BindableRecyclerViewHolder moves the row between items by setting DataContext on
 * that context.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Views.Bindable
{

    [Register("dorvaLin.android.core.views.bindables.BindingOwnerRecyclerItemView")]
    public class BindingOwnerRecyclerItemView : 
        LinearLayout, IBindingOwnerAdapterItem, IBindingOwnerView, IMvxBindingContextOwner
    {
        /// <summary>
        /// One context per row view, made when the view is constructed.
        /// </summary>
        private readonly IMvxBindingContext _bindingContext = (IMvxBindingContext)new MvxBindingContext();

        public IMvxBindingContext BindingContext
        {
            get
            {
                return this._bindingContext;
            }
            // Assignments are ignored, so code that sets BindingContext on this view keeps using
            // the context made here.
            set
            {
            }
        }

        public object DataContext
        {
            get
            {
                // Reads and writes go to the data context of the view's own binding context.
                return this.BindingContext?.DataContext;
            }
            set
            {
                if (null != this.BindingContext)
                    this.BindingContext.DataContext = value;
            }
        }

        public BindingOwnerRecyclerItemView(Context context)
          : base(context)
        {
        }

        public BindingOwnerRecyclerItemView(Context context, IAttributeSet attrs)
          : base(context, attrs)
        {
        }

        public BindingOwnerRecyclerItemView(Context context, IAttributeSet attrs, int defStyleAttr)
          : base(context, attrs, defStyleAttr)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Bindings are cleared on dispose, but the context object itself is kept because the
            // field is read-only.
            if (disposing)
                this._bindingContext?.ClearAllBindings();
            base.Dispose(disposing);
        }
    }
}
