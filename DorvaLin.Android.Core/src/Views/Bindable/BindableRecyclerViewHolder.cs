/*
 * Holds one recycled row and links it to its item: the item becomes the data context of the row
 * view's binding context, and a click on the row passes that data context to the adapter's
 * selection callback. Between OnDetachedFromWindow and OnAttachedToWindow the data context and
 * callback are parked in cache fields and the live data context is set to null, so bindings stop
 * while the row is off screen and come back when it returns. OnViewRecycled drops the cached data
 * context so a recycled row cannot bring back an old item.
 */
using System;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class BindableRecyclerViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Data context parked while detached; any non-null assignment to DataContext discards it.
        /// </summary>
        private object _cachedDataContext;
        private Action<object> _itemSelectedAction;
        private Action<object> _cachedItemSelectedAction;

        private IMvxBindingContext BindingContext
        {
            get
            {
                // Null when the row view is not an IBindingOwnerView or has no binding context
                // yet.
                return (this.ItemView as IBindingOwnerView)?.BindingContext;
            }
        }

        private object DataContext
        {
            get
            {
                return (this.BindingContext as IMvxDataConsumer)?.DataContext;
            }
            set
            {
                IMvxBindingContext bindingContext = this.BindingContext;
                if (null != bindingContext)
                    ((IMvxDataConsumer)bindingContext).DataContext = value;
                // Setting null keeps the cache, which OnDetachedFromWindow relies on: it caches
                // first and then clears the live value.
                if (value == null)
                    return;
                this._cachedDataContext = (object)null;
            }
        }

        public BindableRecyclerViewHolder(View itemView)
          : base(itemView)
        {
        }

        public void SetItemSource(
          object itemSource,
          Action<object> itemSelectedAction,
          bool isSelected)
        {
            this.DataContext = itemSource;
            this._itemSelectedAction = itemSelectedAction;
            // Marks the row as selected through the view's Activated state.
            this.ItemView.Activated = isSelected;
        }

        private void OnItemViewClick(object sender, EventArgs eventArgs)
        {
            // The click passes the bound data context, not the position, to the selection
            // callback.
            if (this.DataContext == null)
                return;
            Action<object> itemSelectedAction = this._itemSelectedAction;
            if (null == itemSelectedAction)
                return;
            itemSelectedAction(this.DataContext);
        }

        public void OnAttachedToWindow()
        {
            // Restores only when something was cached and nothing has been bound since, so a fresh
            // bind before attaching wins over the cache.
            if (this._cachedDataContext != null && this.DataContext == null)
            {
                this.DataContext = this._cachedDataContext;
                this._itemSelectedAction = this._cachedItemSelectedAction;
            }
            if (null == this.ItemView)
                return;
            // Click is subscribed on each attach and removed on each detach, so clicks are handled
            // only while the row is on screen.
            this.ItemView.Click += new EventHandler(this.OnItemViewClick);
        }

        public void OnDetachedFromWindow()
        {
            // Cache first, then clear: the DataContext setter leaves the cache alone when given
            // null.
            this._cachedItemSelectedAction = this._itemSelectedAction;
            this._itemSelectedAction = (Action<object>)null;
            this._cachedDataContext = this.DataContext;
            this.DataContext = (object)null;
            if (null == this.ItemView)
                return;
            this.ItemView.Click -= new EventHandler(this.OnItemViewClick);
        }

        public void OnViewRecycled()
        {
            this._itemSelectedAction = (Action<object>)null;
            // The cache is cleared before the data context, so the row will not restore its old
            // item when attached again.
            this._cachedDataContext = (object)null;
            this.DataContext = (object)null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (null != this.ItemView)
                {
                    this.ItemView.Click -= new EventHandler(this.OnItemViewClick);
                    // Disposing the holder also disposes its row view.
                    this.ItemView.Dispose();
                }
                this._itemSelectedAction = (Action<object>)null;
                this._cachedDataContext = (object)null;
            }
            base.Dispose(disposing);
        }
    }
}
