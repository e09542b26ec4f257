using System;
using System.Collections.Generic;
using System.Reflection;

namespace DorvaLin.Core.Framework.Widget.View
{
    public abstract class WidgetViewCacheBase<TWidgetView> : IWidgetViewCache<TWidgetView>
    {
        private readonly IDictionary<Type, bool> _viewCacheableDict = new Dictionary<Type, bool>();

        /// <summary>
        /// The result is cached per view type, so the reflection check runs once per type.
        /// </summary>
        public bool IsReusableViewType(Type widgetViewType)
        {
            if (!_viewCacheableDict.TryGetValue(widgetViewType, out bool isReusable))
            {
                isReusable = typeof(IReusableWidgetView).GetTypeInfo().IsAssignableFrom(widgetViewType.GetTypeInfo());
                _viewCacheableDict[widgetViewType] = isReusable;
            }

            return isReusable;
        }

        private readonly IDictionary<WidgetViewModel, TWidgetView> _viewCache = new Dictionary<WidgetViewModel, TWidgetView>();

        public void CacheView(WidgetViewModel widgetViewModel, TWidgetView widgetView)
        {
            // Views that are not reusable are never cached, so TryGetCachedView cannot return
            // them.
            if (widgetViewModel == null || widgetView == null || !IsReusableViewType(widgetView.GetType()))
            {
                return;
            }

            // Subscribes only on the first cache entry for a model; caching it again replaces the
            // view without a second subscription.
            if (!_viewCache.ContainsKey(widgetViewModel))
            {
                widgetViewModel.Unloaded += OnViewModelUnloadedForReusedView;
            }

            // When a second view replaces the first, the first view is not unloaded here.
            _viewCache[widgetViewModel] = widgetView;

            (widgetView as IReusableWidgetView)?.EnableReusing();
        }

        public bool TryGetCachedView(WidgetViewModel widgetViewModel, out TWidgetView widgetView)
        {
            return _viewCache.TryGetValue(widgetViewModel, out widgetView);
        }

        private void OnViewModelUnloadedForReusedView(object sender, EventArgs eventArgs)
        {
            var widgetViewModel = sender as WidgetViewModel;
            if (widgetViewModel == null)
            {
                return;
            }

            // Unsubscribing before removal means a second Unloaded event does nothing further.
            widgetViewModel.Unloaded -= OnViewModelUnloadedForReusedView;

            if (_viewCache.TryGetValue(widgetViewModel, out TWidgetView widgetView))
            {
                _viewCache.Remove(widgetViewModel);
                (widgetView as IReusableWidgetView)?.Unload();
            }
        }
    }
}
