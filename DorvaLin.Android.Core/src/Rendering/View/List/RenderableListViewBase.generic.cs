/*
 * A vertical RecyclerView that renders rows through a list renderer. The adapter it builds calls
 * back into CreateListItemView, CreateRenderer and CreateItemBindings, and CreateRenderer asks
 * ListRenderer for a per-item renderer. ListRenderer must be set before RendererDataContext, since
 * the list source pairing them is built only when both exist. The invalidation helpers walk only
 * the visible rows. Leaving the window tears everything down: the adapter's holders are marked
 * disposable, the adapter is removed and disposed, and then the list source and renderer are
 * released.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.RecyclerView.Widget;
using Java.Interop;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Android.Core.Rendering.View.List
{
    public abstract class RenderableListViewBase<TItemView, TRenderer> : 
        ScrollableRecyclerView
        where TItemView : RenderableListItemView
        where TRenderer : class, IRenderer
    {
        #region Listeners

        /// <summary>
        /// Kept so the invalidation helpers can ask for the visible row range.
        /// </summary>
        private LinearLayoutManager _layoutManager;

        #endregion

        #region Variables

        /// <summary>
        /// Ties RendererDataContext to ListRenderer; it is disposed on every RendererDataContext
        /// assignment and on detach.
        /// </summary>
        private RenderableListSource _renderableListSource;
        private IListRenderer _listRenderer;

        #endregion

        #region Properties

        public IListRenderer ListRenderer
        {
            get { return _listRenderer; }
            set
            {
                _listRenderer = value;
                // Only the background is updated here; the list source is left as it is.
                OnListRendererChanged();
            }
        }

        public BaseViewModel RendererDataContext
        {
            get { return _renderableListSource?.ItemViewModel; }
            set
            {
                DetachListSource();

                // A null value or a missing ListRenderer leaves no list source, and
                // RendererDataContext then reads back null.
                if (value != null && ListRenderer != null)
                {
                    _renderableListSource = new RenderableListSource(value, ListRenderer);
                }
            }
        }

        public RenderableListViewAdapter<TItemView, TRenderer> Adapter
        {
            get { return GetAdapter() as RenderableListViewAdapter<TItemView, TRenderer>; }
            private set
            {
                var oldAdapter = Adapter;

                // Setting the current adapter again does nothing.
                if(oldAdapter == value)
                    return;

                if(value != null && oldAdapter != null)
                    SwapAdapter(value, false);
                else
                    SetAdapter(value);

                if(oldAdapter != null)
                    oldAdapter.ItemsSource = null;
            }
        }

        #endregion

        /// <summary>
        /// The base view receives a context wrapped with the RenderableListView style, so that
        /// style applies to this view and to anything made from its Context.
        /// </summary>
        protected RenderableListViewBase(Context context) : base(new AndroidX.AppCompat.View.ContextThemeWrapper(context, Resource.Style.RenderableListView))
        {
            // The unwrapped context is passed on for the layout manager.
            Setup(context);
        }

        protected RenderableListViewBase(Context context, IAttributeSet attributeSet) : base(new AndroidX.AppCompat.View.ContextThemeWrapper(context, Resource.Style.RenderableListView), attributeSet)
        {
            Setup(context);
        }

        #region Item Views

        protected abstract TItemView CreateListItemView();
        protected abstract void CreateItemBindings(TItemView listItemView);

        #endregion

        #region Setup

        private void Setup(Context context)
        {
            Adapter = CreateAdapter();
            _layoutManager = new LinearLayoutManager(context);
            SetLayoutManager(_layoutManager);
        }

        private RenderableListViewAdapter<TItemView, TRenderer> CreateAdapter()
        {
            return new RenderableListViewAdapter<TItemView, TRenderer>(CreateListItemView, CreateRenderer, CreateItemBindings);
        }

        private TRenderer CreateRenderer(BaseViewModel itemViewModel)
        {
            // A renderer that is not a TRenderer, or a missing ListRenderer, yields null.
            return ListRenderer?.CreateItemRenderer(itemViewModel) as TRenderer;
        }

        #endregion

        #region Renderer

        private void OnListRendererChanged()
        {
            if (ListRenderer != null)
            {
                SetBackgroundColor(ListRenderer.BackgroundColor.ToAndroidColor());
            }
        }

        #endregion

        #region Invalidation

        public void InvalidateItemDrawing()
        {
            ExecuteOnVisibleRenderableItems(itemView =>
            {
                itemView.InvalidateDrawing();
            });
        }

        public void InvalidateItemSizes()
        {
            ExecuteOnVisibleRenderableItems(itemView =>
            {
                itemView.InvalidateSize();
            });
        }

        private void ExecuteOnVisibleRenderableItems(Action<RenderableListItemView> action)
        {
            // With the first visible row at 3 and the last at 7, positions 3 to 7 are visited;
            // rows without a holder, or whose view is not a RenderableListItemView, are skipped.
            var visibleTop = _layoutManager.FindFirstVisibleItemPosition();
            var visibleBottom = _layoutManager.FindLastVisibleItemPosition();
            for (var position = visibleTop; position <= visibleBottom; position++)
            {
                var listView = FindViewHolderForAdapterPosition(position)?.ItemView as RenderableListItemView;
                if (listView != null)
                {
                    action(listView);
                }
            }
        }
        #endregion

        #region Disposal

        private void DetachListSource()
        {
            _renderableListSource?.Dispose();
            _renderableListSource = null;
        }

        protected override void OnDetachedFromWindow()
        {
            var adapter = Adapter;
            // Marked before removal, so holders recycled from here on are disposed rather than
            // pooled.
            adapter?.EnableDetachedItemDisposal();
            // The setter also clears the old adapter's items source.
            Adapter = null;
            adapter?.Dispose();
            DetachListSource();
            // Its setter changes the background only for a non-null renderer, so null just drops
            // the reference.
            ListRenderer = null;
            base.OnDetachedFromWindow();
        }

        #endregion
    }
}
