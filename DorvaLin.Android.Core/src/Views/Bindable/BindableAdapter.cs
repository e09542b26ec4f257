/*
 * Adapts any .NET enumerable to an Android list adapter for data-bound item views. Setting a
 * source replaces the previous one and drops the old change subscription. When the new source
 * raises collection-change notifications, it is subscribed to weakly, so each change reaches
 * NotifyDataSetChanged and then the ItemsChanged event. GetView inflates a template only for fresh
 * views and leaves binding to the subclass's SetBindingsForItem. Recycled views that own their
 * bindings only get the new item as data context. Items are read by position through GetRawItem,
 * which IsEnabled and the grid view's command handling also use.
 */
using System;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using System.Collections.Specialized;
using Android.Content;
using System.Collections;
using Cirrious.MvvmCross.Binding.ExtensionMethods;
using Android.Widget;
using Android.Views;
using Cirrious.MvvmCross.Binding.Attributes;
using System.Collections.Generic;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public abstract class BindableAdapter : BaseAdapter, IBindableAdapter
    {
        private IEnumerable _itemsSource;
        /// <summary>
        /// Weak collection-change subscription for the current source; it is disposed before a new
        /// source is taken.
        /// </summary>
        private IDisposable _subscription;

        #region Properties

        protected Context Context { get; private set; }

        protected IMvxBindingContext BindingContext { get; private set; }

        [MvxSetToNullAfterBinding]
        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                // Null is ignored, so a bound source can't be cleared through this property; the
                // previous source and its subscription stay in place.
                if (value == null)
                {
                    return;
                }

                SetItemsSource(value);
            }
        }

        public int? ItemTemplateId { get; set; }

        #endregion

        #region Events

        public event BindableAdapterItemsChangedEventHandler ItemsChanged;
        public event BindableAdapterItemEventHandler ItemViewCreated;

        #endregion

        #region Initialization and deinitialization

        protected BindableAdapter(Context context, IMvxBindingContext bindingContext)
        {
            Context = context;
            BindingContext = bindingContext;

            // Starts as an empty list so Count and GetView work before any source is bound.
            _itemsSource = new List<object>();
        }

        #endregion
        #region Electric fence

        public override int Count
        {
            // Uses the binding library's Count extension, which accepts a non-generic IEnumerable.
            get { return _itemsSource.Count(); }
        }

        protected virtual void SetItemsSource(IEnumerable value)
        {
            // Only a different instance swaps the subscription; assigning the same collection
            // again skips this but still refreshes below.
            if (ReferenceEquals(_itemsSource, value) == false)
            {
                if (_subscription != null)
                {
                    _subscription.Dispose();
                    _subscription = null;
                }

                _itemsSource = value;
                var collection = _itemsSource as INotifyCollectionChanged;
                
                if (collection != null)
                {
                    // A weak subscription, so the source collection doesn't keep this adapter
                    // alive.
                    _subscription = collection.WeakSubscribe(OnItemsSourceCollectionChanged);
                }
            }
            NotifyDataSetChanged();
        }

        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyDataSetChanged(e);
        }

        /// <summary>
        /// Hook for subclasses that want the change details; the default ignores them and does a
        /// full refresh.
        /// </summary>
        public virtual void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            NotifyDataSetChanged();
        }

        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
            // Raised after the base refresh; the flag tells listeners whether a source is set.
            ItemsChanged?.Invoke(this, _itemsSource != null);
        }

        public int GetPosition(object item)
        {
            return _itemsSource.GetPosition(item);
        }

        public virtual object GetRawItem(int position)
        {
            return _itemsSource.ElementAt(position);
        }

        public object this[int position] { get { return GetRawItem(position); } }

        /// <summary>
        /// Items are .NET objects, so no Java item is returned; callers use GetRawItem or the
        /// indexer instead.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            // The position is the id, so ids shift when items are inserted or removed.
            return position;
        }

        public override global::Android.Views.View GetView(int position, global::Android.Views.View convertView, ViewGroup parent)
        {
            if (_itemsSource == null)
            {
                return null;
            }

            var dataContext = GetRawItem(position);

            var view = convertView;
            // Only fresh views are inflated and bound; a recycled view gets the new item only if
            // it is an IBindingOwnerAdapterItem, otherwise it is returned unchanged.
            if (view == null)
            {
                // A fixed ItemTemplateId wins; otherwise the subclass picks a layout per item.
                var bindingView = ItemTemplateId ?? GetTemplateForView(position, dataContext);
                view = LayoutInflater.From(Context).Inflate(bindingView, parent, false);
                // Raised before bindings are set, so handlers see the freshly inflated view.
                ItemViewCreated?.Invoke(this, view);
                SetBindingsForItem(position, view, dataContext);
            }
            else if (view is IBindingOwnerAdapterItem)
            {
                ((IBindingOwnerAdapterItem)view).DataContext = dataContext;
            }

            return view;
        }

        protected virtual int GetTemplateForView(int position, object itemDataContext)
        {
            return 0;
        }


        protected abstract void SetBindingsForItem(int position, global::Android.Views.View view, object itemDataContext);


        public override bool IsEnabled(int position)
        {
            // Fetches the item so subclasses can disable rows by their data through the object
            // overload, which enables every row by default.
            var dataContext = GetRawItem(position);

            return IsEnabled(dataContext);
        }


        protected virtual bool IsEnabled(object itemDataContext)
        {
            return true;
        }

        #endregion
    }
}
