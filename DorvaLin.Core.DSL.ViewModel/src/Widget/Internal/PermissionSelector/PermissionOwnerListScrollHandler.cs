/*
 * Scroll handler for a permission owner page. When the base handler's delayed action fires after
 * its 500 ms interval, it asks the page to check conflicts only for the rows that are currently
 * visible.
 */
using VelreRa.Util;
using DorvaLin.Core.Framework.Widget.List.Scrolling;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.PermissionSelector
{
    public class PermissionOwnerListScrollHandler : DelayedActionScrollHandler
    {
        #region members

        private PermissionSelectorPageViewModel _list;

        private const int CONTACT_CONFLICT_LOADING_DELAY_IN_MSECS = 500;

        /// <summary>
        /// This is the interval the base handler's timer is given.
        /// </summary>
        protected override int TimerIntervalMSecs => CONTACT_CONFLICT_LOADING_DELAY_IN_MSECS;

        #endregion

        #region IScrollHandler Implementation

        public PermissionOwnerListScrollHandler(ITimerFactory timerFactory, PermissionSelectorPageViewModel list)
            : base(timerFactory, () => list.Items)
        {
            _list = list;
        }

        protected override void ScrollRangeChangedDelayed()
        {
            if (_list.Items == null)
            {
                return;
            }

            // Both indices are inclusive, and the page turns them into a Skip/Take range.
            _list.CheckConflictsForSubsetOfListItems(CurrentScrollRange.FirstVisibleIndex, CurrentScrollRange.LastVisibleIndex);
        }

        #endregion
    }
}
