using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Watch;
using DorvaLin.Core.Watch.Connectivity;
using DorvaLin.CrossApp.Core.Lifecycle.Handler;
using VelreRa.Util;
using DorvaLin.Core.Watch.Content.PageItem;
using DorvaLin.Core.Watch.Content.PageValue;
using DorvaLin.Core.Watch.Storage;
using Xunit;
using static DorvaLin.Tests.DslViewModelAddressDuplicateCheckTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// Watch content sync (WatchSynchronizationLifecycleHandler, 020's WatchContentSynchronizer, 010's WatchConnection) behind the
    /// licence check, with the Wearable stand-in's paired watch (a folder "watch" in the app's data folder).
    /// </summary>
    public class WatchSyncTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public WatchSyncTests(CrmServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// A logout after the watch has become unreachable still ends what the login started: the handlers are removed, the
        /// timer stops and the watch is sent empty content; also after the single sync a login makes with the watch feature off.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task LogoutWhileTheWatchIsUnreachableStopsTheSyncAndClearsTheWatch(bool watchFeatureAvailable)
        {
            var watchAvailable = true;
            var (connection, connectionFake) = Fake<IWatchConnection>.Create();
            connectionFake.Answers["Activate"] = _ => Task.CompletedTask;
            connectionFake.Answers["IsWatchAvailableAsync"] = _ => Task.FromResult(watchAvailable);
            connectionFake.Answers["SendWatchContentAsync"] = _ => Task.CompletedTask;
            var (device, deviceFake) = Fake<IDeviceInfoProvider>.Create();
            deviceFake.Answers["get_ConnectionToTheServerAvailable"] = _ => false;
            var (timer, timerFake) = Fake<IAsyncTimer>.Create();
            var (timerFactory, timerFactoryFake) = Fake<ITimerFactory>.Create();
            timerFactoryFake.Answers["CreateAsyncTimer"] = _ => timer;
            foreach (var answers in new[] { connectionFake.Answers, deviceFake.Answers, timerFake.Answers })
            {
                foreach (var name in new[] { "add_SyncRequested", "remove_SyncRequested", "add_ServerConnectionStateChanged",
                             "remove_ServerConnectionStateChanged", "add_TimerAction", "Start", "Stop" })
                {
                    answers[name] = _ => null;
                }
            }
            var (feature, featureFake) = Fake<IFeature>.Create();
            featureFake.Answers["get_IsAvailable"] = _ => watchFeatureAvailable;
            var (features, featuresFake) = Fake<IFeatureSet>.Create();
            featuresFake.Answers["get_Watch"] = _ => feature;
            var handler = new WatchSynchronizationLifecycleHandler(device, timerFactory, Fake<IDateTimeInfoProvider>.Create().Instance,
                connection, features, Fake<IWatchContentSynchronizer>.Create().Instance);

            await handler.OnLoginAsync();
            watchAvailable = false;
            await handler.OnLogoutAsync();

            Assert.Contains("remove_SyncRequested", connectionFake.Calls);
            Assert.Contains("remove_ServerConnectionStateChanged", deviceFake.Calls);
            Assert.Contains("Stop", timerFake.Calls);
            Assert.Contains("SendWatchContentAsync", connectionFake.Calls);
        }

        /// <summary>
        /// After login the paired watch gets the content as its data item /content: the start page with the apps, the seed's
        /// watch calendar with its appointments and the watch contacts list, each entry leading to the record's page.
        /// </summary>
        [Fact]
        public void AfterLoginThePairedWatchGetsTheAppsCalendarAndListContent()
        {
            var data = Directory.CreateTempSubdirectory("gw-watch-").FullName;
            var watch = Directory.CreateDirectory(Path.Combine(data, "example.genesisworld.dorvalin.x8", "watch")).FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                // The data item's file is written after its asset's.
                var item = Path.Combine(watch, "content.json");
                Assert.True(SpinWait.SpinUntil(() => File.Exists(item), TimeSpan.FromSeconds(60)), "the watch got nothing; the app's log says:\n"
                    + string.Join("\n", File.ReadLines(Directory.GetFiles(data, "app.log", SearchOption.AllDirectories).Single()).Where(line => line.Contains("Watch"))));
                Assert.Contains("\"SYNCED_TIMESTAMP\"", File.ReadAllText(item));
                var content = new WatchContentSerializer().DeserializeWatchContent(File.ReadAllText(Path.Combine(watch, "content.WATCH_CONTENT")));

                var pages = content.Pages.ToDictionary(page => page.Id);
                Assert.Contains(pages[content.StartPageId].PageItems.OfType<AppWatchPageItem>(), app => app.TargetPageId.Contains("ockpit"));
                var calendar = pages["watch.calendar"].PageItems.OfType<CalendarEntryWatchPageItem>().ToArray();
                Assert.Contains("Offer meeting Hoffmann", calendar.Select(entry => ((FormattedWatchPageValue)entry.Title).DisplayValue));
                Assert.Contains("Service visit Schulz", calendar.Select(entry => ((FormattedWatchPageValue)entry.Title).DisplayValue));
                Assert.All(calendar, entry => Assert.Contains(entry.TargetPageId, pages.Keys));
                var contacts = pages["watch.addresses"].PageItems.OfType<RecordListWatchPageItem>().ToArray();
                // Other tests on the same server may add addresses or delete Wagner.
                Assert.Subset(contacts.Select(entry => ((FormattedWatchPageValue)entry.Caption).DisplayValue).ToHashSet(), new HashSet<string> { "Hoffmann", "Schulz" });
                // The contact's page shows its fields, the name first.
                var hoffmann = pages[contacts.First(entry => ((FormattedWatchPageValue)entry.Caption).DisplayValue == "Hoffmann").TargetPageId];
                Assert.Equal("Hoffmann", ((FormattedWatchPageValue)hoffmann.PageItems.OfType<FieldWatchPageItem>().First().Value).DisplayValue);
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
