/*
 * Immutable calendar entry item: a navigation target page id plus title, location and time held as
 * page values, all set once in the constructor.
 */
using DorvaLin.Core.Watch.Content.Focus;
using DorvaLin.Core.Watch.Content.PageValue;

namespace DorvaLin.Core.Watch.Content.PageItem
{
    public class CalendarEntryWatchPageItem : IWatchPageItemWithNavigation
    {
        public string TargetPageId { get; }

        public WatchPageValue Title { get; }

        public WatchPageValue Location { get; }

        public WatchPageValue Time { get; }
        
        /// <summary>
        /// Arguments are stored in order without null checks.
        /// </summary>
        public CalendarEntryWatchPageItem(string targetPageId, WatchPageValue title, WatchPageValue location, WatchPageValue time)
        {
            this.TargetPageId = targetPageId;
            this.Title = title;
            this.Location = location;
            this.Time = time;
        }
    }
}
