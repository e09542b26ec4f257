/*
 * A focus condition that pairs the inherited anchor with a DateTime given at construction.
 */
using System;

namespace DorvaLin.Core.Watch.Content.Focus
{
    public class TodayWatchPageFocusCondition : WatchPageFocusCondition
    {
        public DateTime DateTime { get; }

        public TodayWatchPageFocusCondition(string anchor, DateTime dateTime) : base(anchor)
        {
            this.DateTime = dateTime;
        }
    }
}
