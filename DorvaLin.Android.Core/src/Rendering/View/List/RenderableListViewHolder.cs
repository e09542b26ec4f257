/*
 * Carries one list row and its selection callback across RecyclerView attach, detach and recycle.
 * The row's data context lives in the item view's binding context. On detach, the data context and
 * the callback are parked in cache fields and cleared; on reattach they are restored unless a new
 * bind has supplied values. The click handler is subscribed only while the row is attached, and
 * recycling clears both the live and cached values so a reused holder starts empty.
 */
using System;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Framework.Rendering.Binding;

namespace DorvaLin.Android.Core.Rendering.View.List
{
    public sealed class RenderableListViewHolder : RecyclerView.ViewHolder
    {
        #region Variables

        private object _cachedDataContext;
        private Action<object> _itemSelectedAction;
        private Action<object> _cachedItemSelectedAction;

        #endregion

        #region Properties

        /// <summary>
        /// Null when the item view does not own a binding context, which makes DataContext null and
        /// causes clicks to be ignored.
        /// </summary>
        private IMvxBindingContext BindingContext => (ItemView as IMvxBindingContextOwner)?.BindingContext;

        private object DataContext
        {
            get { return ((IMvxDataConsumer)BindingContext)?.DataContext; }
            set
            {
                var bindingContext = BindingContext;
                if (bindingContext != null)
                {
                    ((IMvxDataConsumer)bindingContext).DataContext = value;
                }

                if (value != null)
                {
                    // A real value replaces any parked one, so a later attach does not overwrite
                    // it with stale data.
                    _cachedDataContext = null;
                }
            }
        }

        #endregion

        public RenderableListViewHolder(global::Android.Views.View itemView) : base(itemView)
        {
        }

        public void SetItemSource(RenderableItemSource itemSource, Action<object> itemSelectedAction)
        {
            if (ItemView is RenderableView renderableView)
            {
                // The renderer goes on the row before the view model; item views that are not a
                // RenderableView get no renderer.
                renderableView.Renderer = itemSource.Renderer;
            }
            DataContext = itemSource.ItemViewModel;
            _itemSelectedAction = itemSelectedAction;
        }

        #region Item View Click

        private void OnItemViewClick(object sender, EventArgs eventArgs)
        {
            if (DataContext != null)
            {
                // The view model is passed to the action, which the adapter turns into an
                // ItemSelectedCommand execution.
                _itemSelectedAction?.Invoke(DataContext);
            }
        }

        #endregion

        #region Lifecycle

        public void OnAttachedToWindow()
        {
            // Restores the parked view model only if OnBindViewHolder has not set one since the
            // detach.
            if (_cachedDataContext != null && DataContext == null)
            {
                DataContext = _cachedDataContext;
            }
            if (_itemSelectedAction == null)
            {
                _itemSelectedAction = _cachedItemSelectedAction;
            }

            if (ItemView != null)
            {
                // Subscribed on each attach and removed on each detach, so one handler is active
                // per attach cycle.
                ItemView.Click += OnItemViewClick;
            }
        }

        public void OnDetachedFromWindow()
        {
            // The selection action is cleared on detach and restored on reattach unless
            // SetItemSource has set a new one.
            _cachedItemSelectedAction = _itemSelectedAction;
            _itemSelectedAction = null;
            _cachedDataContext = DataContext;
            // For a RenderableListItemView, clearing makes the row measure 0×0 and draw nothing
            // while off screen.
            DataContext = null;
            if (ItemView != null)
            {
                ItemView.Click -= OnItemViewClick;
            }
        }

        public void OnViewRecycled()
        {
            _itemSelectedAction = null;
            _cachedItemSelectedAction = null;
            _cachedDataContext = null;
            // Runs after the caches are cleared, so the DataContext setter has no parked value
            // left to reset.
            DataContext = null;
        }

        #endregion

        #region Disposal

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (ItemView != null)
                {
                    ItemView.Click -= OnItemViewClick;
                    // The holder disposes its item view, which unloads a RenderableView through
                    // its Dispose.
                    ItemView.Dispose();
                }
                _itemSelectedAction = null;
                _cachedDataContext = null;
            }
            base.Dispose(disposing);
        }

        #endregion

    }
}
