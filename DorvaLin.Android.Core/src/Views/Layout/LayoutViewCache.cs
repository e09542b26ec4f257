/*
 * Keeps a view for each view model inside one container, with at most one shown at a time.
 * Displaying a model hides the visible view, caching it under its binding's DataContext, then
 * shows the cached view for the new model or creates and adds one. Collection change events evict
 * the cached views of removed or replaced models, or of every model on Reset, and eviction takes
 * each view out of the container and disposes it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Android.Views;
using Cirrious.CrossCore.Core;
using DorvaLin.Android.Core.Views.Bindable;

namespace DorvaLin.Android.Core.Views.Layout
{
    public class LayoutViewCache<TLayoutViewModelType, TLayoutViewType>
        where TLayoutViewModelType : class
        where TLayoutViewType : View, IBindingOwnerView
    {
        private readonly ViewGroup _containerView;
        /// <summary>
        /// Keys use the view model type's default equality.
        /// </summary>
        private readonly IDictionary<TLayoutViewModelType, TLayoutViewType> _cache =
            new Dictionary<TLayoutViewModelType, TLayoutViewType>();
        private readonly Func<TLayoutViewModelType, TLayoutViewType> _creationFunc;

        public LayoutViewCache(ViewGroup containerView, Func<TLayoutViewModelType, TLayoutViewType> creationFunc)
        {
            _containerView = containerView;
            _creationFunc = creationFunc;
        }

        public void DisplayViewModel(TLayoutViewModelType viewModel)
        {
            CachePreviousView();
            ShowView(viewModel);
        }

        public void OnViewModelCollectionChanged(NotifyCollectionChangedEventArgs eventArgs)
        {
            switch (eventArgs.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    // Only the old items of a Replace are evicted. Add and Move change nothing.
                    RemoveCachedViews(eventArgs.OldItems.OfType<TLayoutViewModelType>());
                    break;
                case NotifyCollectionChangedAction.Reset:
                    RemoveCachedViews();
                    break;
            }
        }

        private void CachePreviousView()
        {
            var displayedView = GetDisplayedView();
            if (displayedView == null)
                return;
            // The key is taken from the view's binding DataContext. A view whose context is not of
            // the model type is hidden but not cached, so it stays in the container, hidden.
            var viewModel = displayedView.BindingContext.DataContext as TLayoutViewModelType;
            if (viewModel != null)
            {
                _cache[viewModel] = displayedView;
            }
            // Gone, so GetDisplayedView skips this view next time.
            displayedView.Visibility = ViewStates.Gone;
        }

        private TLayoutViewType GetDisplayedView()
        {
            // Returns the first visible child of the layout view type. Children of other types are
            // ignored.
            for (int i = 0; i < _containerView.ChildCount; i++)
            {
                var child = _containerView.GetChildAt(i) as TLayoutViewType;
                if (child != null && child.Visibility == ViewStates.Visible)
                {
                    return child;
                }
            }
            return null;
        }

        private void ShowView(TLayoutViewModelType viewModel)
        {
            TLayoutViewType view;
            // A null view model throws here, as Dictionary does not accept null keys.
            if(_cache.TryGetValue(viewModel, out view))
            {
                view.Visibility = ViewStates.Visible;
                // Brings the view to the top of the container's drawing order.
                view.BringToFront();
            }
            else
            {
                // A new view is not cached until a later DisplayViewModel hides it.
                view = _creationFunc(viewModel);
                _containerView.AddView(view);
            }
        }

        private void RemoveCachedViews(IEnumerable<TLayoutViewModelType> removedViewModels)
        {
            foreach (var viewModel in removedViewModels)
            {
                RemoveCachedView(viewModel);
            }
        }

        private void RemoveCachedViews()
        {
            // The keys are copied because RemoveCachedView removes entries from the dictionary
            // during the loop.
            foreach (var viewModel in _cache.Keys.ToList())
            {
                RemoveCachedView(viewModel);
            }
        }

        private void RemoveCachedView(TLayoutViewModelType removedViewModel)
        {
            TLayoutViewType cachedView;
            // Models with no cached entry are skipped. For example, a model whose view was just
            // created and is still showing has none.
            if(!_cache.TryGetValue(removedViewModel, out cachedView))
                return;
            _cache.Remove(removedViewModel);
            _containerView.RemoveView(cachedView);
            // Disposed only after it has been taken out of the container.
            cachedView.Dispose();
        }
    }
}
