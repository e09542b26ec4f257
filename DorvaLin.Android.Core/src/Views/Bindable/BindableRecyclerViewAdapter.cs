/*
 * Adapts an IList of view models to RecyclerView rows. Each row view comes from a factory
 * delegate, gets its bindings from a second delegate, and is wrapped in a
 * BindableRecyclerViewHolder that receives the item at its position as data context. The adapter
 * follows INotifyCollectionChanged sources and answers any change with a full NotifyDataSetChanged
 * plus the ItemsChanged event. Selected rows are tracked as a set of indices and shown through the
 * row view's Activated state, and a row click runs ItemSelectedCommand with the row's item.
 * Attach, detach and recycle calls are forwarded to the holder, and once
 * EnableDetachedItemDisposal has been called, recycled holders are disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Java.Lang;
using Cirrious.MvvmCross.Binding.Attributes;
using Object = Java.Lang.Object;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class BindableRecyclerViewAdapter<TItemView> : RecyclerView.Adapter, IBindableRecyclerViewAdapter, IBindableAdapter where TItemView : View
    {
        private Func<TItemView> _itemViewFactory;
        private Action<TItemView> _createViewBindingsAction;
        private bool _disposeDetachedItems;
        private IList _itemsSource;
        /// <summary>
        /// Selected positions, not items, so they stay on the same indices when the list changes.
        /// Null until the first SetSelection or SetSelections call.
        /// </summary>
        private ISet<int> _selections;

        [MvxSetToNullAfterBinding]
        public IList ItemsSource
        {
            get
            {
                return this._itemsSource;
            }
            set
            {
                this.SetItemsSource(value);
            }
        }

        /// <summary>
        /// A null source counts as zero items.
        /// </summary>
        public override int ItemCount => this._itemsSource?.Count ?? 0;

        public ICommand ItemSelectedCommand { get; set; }

        public event BindableAdapterItemsChangedEventHandler ItemsChanged;

        public BindableRecyclerViewAdapter(
          Func<TItemView> itemViewFactory,
          Action<TItemView> createViewBindingsAction)
        {
            this._itemViewFactory = itemViewFactory;
            this._createViewBindingsAction = createViewBindingsAction;
        }

        public void EnableDetachedItemDisposal() => this._disposeDetachedItems = true;

        private void SetItemsSource(IList newItemsSource)
        {
            // Assigning the same list again does nothing, not even a refresh.
            if (this._itemsSource == newItemsSource)
                return;
            this.ClearItemsSource();
            this._itemsSource = newItemsSource;
            // Only collections that raise change events are followed; changes to a plain IList
            // show only on a later refresh.
            if (this._itemsSource is INotifyCollectionChanged itemsSource)
                itemsSource.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnItemsSourceCollectionChanged);
            // The ItemsChanged flag is true whenever a source is set, even an empty one, and false
            // only for null.
            this.NotifyItemsChanged();
        }

        public void SetSelection(int itemIndex)
        {
            if (this._selections == null)
                this._selections = (ISet<int>)new HashSet<int>();
            else
                this._selections.Clear();
            // Replaces any earlier selection, so exactly one index is selected afterwards.
            this._selections.Add(itemIndex);
            this.NotifyDataSetChanged();
        }

        public void SetSelections(IEnumerable<int> itemIndices)
        {
            if (this._selections == null)
                this._selections = (ISet<int>)new HashSet<int>();
            else
                this._selections.Clear();
            foreach (int itemIndex in itemIndices)
                this._selections.Add(itemIndex);
            this.NotifyDataSetChanged();
        }

        public void ClearSelections()
        {
            // No refresh when nothing was selected.
            if (this._selections == null || !this._selections.Any<int>())
                return;
            this._selections.Clear();
            this.NotifyDataSetChanged();
        }

        private void OnItemsSourceCollectionChanged(
          object sender,
          NotifyCollectionChangedEventArgs eventArgs)
        {
            this.NotifyItemsChanged();
        }

        private void NotifyItemsChanged()
        {
            this.NotifyDataSetChanged();
            BindableAdapterItemsChangedEventHandler itemsChanged = this.ItemsChanged;
            if (null == itemsChanged)
                return;
            itemsChanged((IBindableAdapter)this, this._itemsSource != null);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(
          ViewGroup parent,
          int viewType)
        {
            // With no factory the view is the default of TItemView, and the bindings delegate
            // still receives it.
            TItemView view = this._itemViewFactory != null ? this._itemViewFactory() : default;
            this._createViewBindingsAction(view);
            return (RecyclerView.ViewHolder)new BindableRecyclerViewHolder((View)view);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            if (!(viewHolder is BindableRecyclerViewHolder holder))
                return;
            // Positions outside 0..ItemCount-1, and null items, return without touching the
            // holder.
            object itemSource = this.GetItemSource(position);
            if (null == itemSource)
                return;
            holder.SetItemSource(itemSource, new Action<object>(this.OnItemSelected), this.IsSelected(position));
        }

        /// <summary>
        /// False for every index while no selection has been made.
        /// </summary>
        private bool IsSelected(int index) => this._selections != null && this._selections.Contains(index);

        /// <summary>
        /// Null view models are dropped; otherwise ItemSelectedCommand, if set, runs with the item.
        /// </summary>
        private void OnItemSelected(object itemViewModel)
        {
            if (null == itemViewModel)
                return;
            this.ItemSelectedCommand?.Execute(itemViewModel);
        }

        public override void OnViewAttachedToWindow(Object viewHolder)
        {
            base.OnViewAttachedToWindow(viewHolder);
            if (!(viewHolder is BindableRecyclerViewHolder recyclerViewHolder))
                return;
            recyclerViewHolder.OnAttachedToWindow();
        }

        public override void OnViewDetachedFromWindow(Object viewHolder)
        {
            base.OnViewDetachedFromWindow(viewHolder);
            if (!(viewHolder is BindableRecyclerViewHolder recyclerViewHolder))
                return;
            recyclerViewHolder.OnDetachedFromWindow();
        }

        public override void OnViewRecycled(Object viewHolder)
        {
            base.OnViewRecycled(viewHolder);
            if (!(viewHolder is BindableRecyclerViewHolder recyclerViewHolder))
                return;
            recyclerViewHolder.OnViewRecycled();
            // The holder is reset on every recycle but disposed only after
            // EnableDetachedItemDisposal has been called.
            if (!this._disposeDetachedItems)
                return;
            recyclerViewHolder.Dispose();
        }

        private object GetItemSource(int position)
        {
            // Returns null instead of throwing for a position out of range: with 3 items, position
            // 3 or -1 gives null.
            return this._itemsSource != null && position >= 0 && position < this.ItemCount ? this._itemsSource[position] : (object)null;
        }

        private void ClearItemsSource()
        {
            // Unsubscribes from the old collection before dropping it, so a discarded list no
            // longer triggers refreshes here.
            if (this._itemsSource is INotifyCollectionChanged itemsSource)
                itemsSource.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnItemsSourceCollectionChanged);
            this._itemsSource = (IList)null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ClearItemsSource();
                this._itemViewFactory = (Func<TItemView>)null;
                this._createViewBindingsAction = (Action<TItemView>)null;
            }
            base.Dispose(disposing);
        }
    }
}
