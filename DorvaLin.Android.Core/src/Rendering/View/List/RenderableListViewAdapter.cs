/*
 * Feeds RecyclerView rows from a bound list. Each raw item becomes a renderable item source built
 * with the renderer factory, and each row holder receives one such source plus a selection
 * callback that executes ItemSelectedCommand. Any collection change triggers a full data-set
 * refresh and raises ItemsChanged. Holders are told about attach, detach and recycle so they can
 * park and restore their data context, and once EnableDetachedItemDisposal is called, recycled
 * holders are also disposed. Disposal detaches the items source and drops the three factories.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Cirrious.MvvmCross.Binding.Attributes;
using Java.Lang;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Renderer;
using Object = Java.Lang.Object;

namespace DorvaLin.Android.Core.Rendering.View.List
{
    public sealed class RenderableListViewAdapter<TItemView, TRenderer> 
        : RecyclerView.Adapter, IBindableAdapter 
        where TItemView : RenderableListItemView
        where TRenderer : class, IRenderer
    {
        #region Variables

        private Func<TItemView> _itemViewFactory;
        private Func<BaseViewModel, TRenderer> _rendererFactory;
        private Action<TItemView> _createViewBindingsAction;
        private bool _disposeDetachedItems;

        /// <summary>
        /// Wraps the raw list; it is null when no list is bound, which makes ItemCount 0.
        /// </summary>
        private RenderableItemsSource _renderableItemsSource;

        #endregion

        #region IBindableAdapter

        [MvxSetToNullAfterBinding]
        public IList ItemsSource
        {
            // Returns the list that was assigned, not the wrapped renderable items.
            get { return _renderableItemsSource?.RawItems; }
            set { SetItemsSource(value); }
        }
        public override int ItemCount => _renderableItemsSource?.Count ?? 0;

        public ICommand ItemSelectedCommand { get; set; }

        public event BindableAdapterItemsChangedEventHandler ItemsChanged;

        #endregion

        #region Constructor

        public RenderableListViewAdapter(
            Func<TItemView> itemViewFactory,
            Func<BaseViewModel, TRenderer> rendererFactory,
            Action<TItemView> createViewBindingsAction)
        {
            _itemViewFactory = itemViewFactory;
            _rendererFactory = rendererFactory;
            _createViewBindingsAction = createViewBindingsAction;
        }

        #endregion

        #region Items

        private void SetItemsSource(IList newItemsSource)
        {
            // Reassigning the same list instance is a no-op, so its item sources are not disposed
            // and rebuilt.
            if (_renderableItemsSource?.RawItems == newItemsSource)
            {
                return;
            }

            ClearRenderableItemsSource();

            if (newItemsSource != null)
            {
                // Only a non-null list gets a wrapper; a null list leaves the adapter empty but
                // still notifies below, so the rows disappear.
                _renderableItemsSource = new RenderableItemsSource(_rendererFactory, newItemsSource);
                // Paired with the unsubscribe in ClearRenderableItemsSource, so only the current
                // wrapper signals this adapter.
                _renderableItemsSource.CollectionChanged += OnItemsSourceCollectionChanged;
            }

            NotifyItemsChanged();
        }

        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            NotifyItemsChanged();
        }

        public void NotifyItemsChanged()
        {
            // Every change, even a single insert, rebinds all rows, since no item ranges are
            // reported.
            NotifyDataSetChanged();
            // The flag tells listeners whether a list is currently bound.
            ItemsChanged?.Invoke(this, _renderableItemsSource != null);
        }

        private RenderableItemSource GetRenderableItemSource(int position)
        {
            // Positions outside 0..Count-1, or no list at all, yield null; with 3 items, position
            // 3 returns null.
            if (_renderableItemsSource != null && position >= 0 && position < _renderableItemsSource.Count)
            {
                return _renderableItemsSource?[position];
            }

            return null;
        }

        private void ClearRenderableItemsSource()
        {
            if (_renderableItemsSource == null)
            {
                return;
            }

            _renderableItemsSource.CollectionChanged -= OnItemsSourceCollectionChanged;
            _renderableItemsSource.Dispose();
            _renderableItemsSource = null;
        }

        #endregion

        #region Events

        /// <summary>
        /// Null view models are dropped, so a click on an unbound row runs no command.
        /// </summary>
        private void OnItemSelected(object itemViewModel)
        {
            if (itemViewModel != null)
            {
                ItemSelectedCommand?.Execute(itemViewModel);
            }
        }

        #endregion

        #region Recycler View

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parentView, int viewType)
        {
            // The view type is ignored, so every row uses the same item view; its bindings are
            // created once here rather than on each bind.
            var itemView = _itemViewFactory?.Invoke();
            _createViewBindingsAction(itemView);
            return new RenderableListViewHolder(itemView);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            if (!(viewHolder is RenderableListViewHolder listViewHolder))
            {
                return;
            }

            var itemSource = GetRenderableItemSource(position);
            // An out-of-range position leaves the holder with whatever it last showed.
            if (itemSource != null)
            {
                listViewHolder.SetItemSource(itemSource, OnItemSelected);
            }
        }

        #endregion

        #region Renderable List View Holder Lifecycle

        public override void OnViewAttachedToWindow(Object viewHolder)
        {
            base.OnViewAttachedToWindow(viewHolder);

            if (viewHolder is RenderableListViewHolder listViewHolder)
            {
                listViewHolder.OnAttachedToWindow();
            }
        }

        public override void OnViewDetachedFromWindow(Object viewHolder)
        {
            base.OnViewDetachedFromWindow(viewHolder);

            if (viewHolder is RenderableListViewHolder listViewHolder)
            {
                listViewHolder.OnDetachedFromWindow();
            }
        }

        public override void OnViewRecycled(Object viewHolder)
        {
            base.OnViewRecycled(viewHolder);

            if (viewHolder is RenderableListViewHolder listViewHolder)
            {
                // The holder forgets its data context and its cached selection action before it
                // can be reused for another position.
                listViewHolder.OnViewRecycled();

                // Set only by EnableDetachedItemDisposal; after that call, recycled holders and
                // their item views are disposed instead of being kept for reuse.
                if (_disposeDetachedItems)
                {
                    listViewHolder.Dispose();
                }
            }
        }

        #endregion

        #region Disposal

        public void EnableDetachedItemDisposal()
        {
            _disposeDetachedItems = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes from and disposes the wrapped items; the factories are dropped so
                // they no longer reference the owning list view's methods.
                ClearRenderableItemsSource();
                _itemViewFactory = null;
                _rendererFactory = null;
                _createViewBindingsAction = null;
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
