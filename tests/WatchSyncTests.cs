using System;
using System.IO;
using System.Linq;
using System.Threading;
using DorvaLin.Core.Watch.Content.PageItem;
using DorvaLin.Core.Watch.Content.PageValue;
using DorvaLin.Core.Watch.Storage;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// Watch content sync (WatchSynchronizationLifecycleHandler, 020's WatchContentSynchronizer, 010's WatchConnection) behind the
    /// licence check, with the Wearable stand-in's paired watch.
    /// </summary>
    [Collection("Behind the licence check")]
    public class WatchSyncTests
    {
        private readonly BehindLicenceSession _session;

        public WatchSyncTests(BehindLicenceSession session)
        {
            _session = session;
        }

        /// <summary>
        /// After login the paired watch gets the content as its data item /content: the start page with the apps, the seed's
        /// watch calendar with its appointments and the watch contacts list, each entry leading to the record's page.
        /// </summary>
        [Fact]
        public void AfterLoginThePairedWatchGetsTheAppsCalendarAndListContent()
        {
            // The data item's file is written after its asset's.
            var item = Path.Combine(_session.AppData, "watch", "content.json");
            Assert.True(SpinWait.SpinUntil(() => File.Exists(item), TimeSpan.FromSeconds(60)), "the watch got nothing");
            Assert.Contains("\"SYNCED_TIMESTAMP\"", File.ReadAllText(item));
            var content = new WatchContentSerializer().DeserializeWatchContent(File.ReadAllText(Path.Combine(_session.AppData, "watch", "content.WATCH_CONTENT")));

            var pages = content.Pages.ToDictionary(page => page.Id);
            Assert.Contains(pages[content.StartPageId].PageItems.OfType<AppWatchPageItem>(), app => app.TargetPageId == "cockpit");
            var calendar = pages["watch.calendar"].PageItems.OfType<CalendarEntryWatchPageItem>().ToArray();
            Assert.Equal(new[] { "Offer meeting Hoffmann", "Service visit Schulz" }, calendar.Select(entry => ((FormattedWatchPageValue)entry.Title).DisplayValue));
            Assert.All(calendar, entry => Assert.Contains(entry.TargetPageId, pages.Keys));
            var contacts = pages["watch.addresses"].PageItems.OfType<RecordListWatchPageItem>().ToArray();
            Assert.Equal(new[] { "Hoffmann", "Schulz", "Wagner" }, contacts.Select(entry => ((FormattedWatchPageValue)entry.Caption).DisplayValue));
        }
    }
}
