/*
 * Disposable handler for a scrollable list view, called when attached, when the items change, and
 * when the scroll range changes, receiving the new range.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.View;

namespace DorvaLin.Core.Framework.Widget.List.Scrolling {
    public interface IScrollHandler : IDisposable {

        void OnAttached(IScrollableListView scrollableListView);

        void OnItemsChanged(IScrollableListView scrollableListView);

        void OnScrollRangeChanged(IScrollableListView scrollableListView, ScrollRange newScrollRange);
    }
}
