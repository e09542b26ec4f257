/*
 * Runs a conflict check only for the rows currently visible in a permission owner list. The check
 * starts after scrolling has been quiet for the delay set here.
 */
using System;
using VelreRa.Util;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget.List.Scrolling;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector
{
    public class PermissionOwnerListScrollHandler : DelayedActionScrollHandler
    {
        private const int CONTACT_CONFLICT_LOADING_DELAY_IN_MSECS = 500;
        private PermissionSelectorPageViewModel _list;

        /// <summary>
        /// A 500 ms delay, so quick scrolling triggers one check instead of one per scroll step.
        /// </summary>
        protected override TimeSpan DelayInterval { get; } = TimeSpan.FromMilliseconds(CONTACT_CONFLICT_LOADING_DELAY_IN_MSECS);

        public PermissionOwnerListScrollHandler(ITimerFactory timerFactory, PermissionSelectorPageViewModel list) : base(timerFactory)
        {
            _list = list;
        }

        protected override void OnScrollRangeChangedDelayed(IScrollableListView scrollableListView, ScrollRange newScrollRange)
        {
            if (!newScrollRange.IsValid)
            {
                return;
            }

            var itemsLength = _list?.Items;
            if (itemsLength == null)
            {
                return;
            }

            // Both visible indexes must fall inside the item list. With 10 items, a range of 3 to
            // 12 is dropped, because 12 >= 10.
            if (itemsLength.Count == 0 || newScrollRange.FirstVisibleIndex < 0 || newScrollRange.FirstVisibleIndex >= itemsLength.Count || newScrollRange.LastVisibleIndex < 0 || newScrollRange.LastVisibleIndex >= itemsLength.Count)
            {
                return;
            }
            _list.CheckConflictsForSubsetOfListItems(newScrollRange.FirstVisibleIndex, newScrollRange.LastVisibleIndex);
        }

        public override void Dispose()
        {
            // Once the reference is cleared, a delayed callback that fires later stops at the null
            // check above.
            _list = null;
            base.Dispose();
        }
    }
}
