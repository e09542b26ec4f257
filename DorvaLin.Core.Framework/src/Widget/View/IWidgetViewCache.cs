/*
 * Caches widget views per widget view model. IsReusableViewType tells which view types qualify,
 * CacheView stores a view, and TryGetCachedView returns whether one was found.
 */
using System;

namespace DorvaLin.Core.Framework.Widget.View {
    public interface IWidgetViewCache<TWidgetView> {

        bool IsReusableViewType(Type widgetViewType);

        void CacheView(WidgetViewModel widgetViewModel, TWidgetView widgetView);

        bool TryGetCachedView(WidgetViewModel widgetViewModel, out TWidgetView widgetView);
    }
}
