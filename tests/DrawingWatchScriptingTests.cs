/*
 * Covers the watch layer, script boxing and drawing. Watch content is written and read back, group
 * renderers pass up their children's images and navigations, and the content factory serves
 * waiting requests. On the script side, .NET objects are boxed into Jint and back, and script
 * errors are mapped. On the drawing side, calendar records are filtered by date and charts are
 * laid out. Small test doubles nested in the class stand in for real collaborators: a
 * script-visible record, a renderer that records what it draws, fixed row heights, a one-to-one
 * size calculator and a recording canvas. Fake<T>.Create gives an instance plus a controller whose
 * Answers map member names to results and whose Calls list what was invoked. The chart test
 * registers a singleton in IOC, which is global state beyond the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Caching;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Scripting;
using Jint;
using Jint.Runtime;
using DorvaLin.Core.Base.Resource;
using Color = DorvaLin.Core.Base.Resource.Color;
using DorvaLin.Core.Watch.Content;
using DorvaLin.Core.Watch.Content.Focus;
using DorvaLin.Core.Watch.Content.PageItem;
using DorvaLin.Core.Watch.Content.PageValue;
using DorvaLin.Core.Watch.Storage;
using DorvaLin.Core.Watch.Rendering;
using DorvaLin.Core.Watch.Rendering.Context;
using DorvaLin.Core.Watch.Rendering.Renderer;
using DorvaLin.Core.Watch.Rendering.Renderer.Result;
using System.Threading.Tasks;
using static DorvaLin.Tests.DslViewModelAddressDuplicateCheckTests;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Drawing.Calendar;
using DorvaLin.Core.Drawing.Chart;
using DorvaLin.Core.Drawing.Interface;
using DorvaLin.Core.DSL.Model.Widget.Definition.Chart;
using DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue;
using DorvaLin.Core.DSL.ViewModel.Service.RowHeight.Interface;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container;
using DorvaLin.Core.DSL.ViewModel.Widget.Chart;
using DorvaLin.Core.Framework.Common.Drawing;
using NGraphics;
using Xunit;

namespace DorvaLin.Tests
{
    public class DrawingWatchScriptingTests
    {
        [Fact]
        public void WatchContentSerializer_RoundTripsPagesItemsValuesImagesAndDeletions()
        {
            var serializer = new WatchContentSerializer();
            // A local-kind timestamp, so the read-back checks can tell whether the kind survives
            // or only the instant.
            var start = new DateTime(2026, 3, 14, 9, 30, 0, DateTimeKind.Local);
            var page = new WatchPage("page-1", "hash-1", new IWatchPageItem[]
                {
                    new AppWatchPageItem("img-1", "Accounts", "page-2", new Color(10, 20, 30)),
                    new FieldWatchPageItem("Name", new FormattedWatchPageValue("ACME Ltd.")),
                    new FieldWatchPageItem("Start", new UnformattedWatchPageValue(start, UnformattedWatchPageValueType.DateTimeWithoutYear)),
                    new CalendarEntryWatchPageItem("page-3", new FormattedWatchPageValue("Review"), null, new FormattedWatchPageValue("09:30"))
                },
                new WatchPageFocusCondition[] { new TodayWatchPageFocusCondition("anchor-today", start) });
            // The arguments are the start page id, pages, images, page ids and image ids to
            // delete, the timestamp, and the partial flag, as the assertions below read them back.
            var content = new WatchContent("page-1", new[] { page }, new[] { new WatchImage("img-1", "h", new byte[] { 1, 2, 255 }) },
                new[] { "old-page" }, new[] { "old-image" }, start, true);

            var copy = serializer.DeserializeWatchContent(serializer.SerializeWatchContent(content));

            Assert.Equal("page-1", copy.StartPageId);
            Assert.True(copy.IsPartial);
            Assert.Equal(start, copy.Timestamp);
            Assert.Equal(new[] { "old-page" }, copy.PageIdsToDelete);
            Assert.Equal(new[] { "old-image" }, copy.ImageIdsToDelete);
            var image = Assert.Single(copy.Images);
            // The byte 255 must come back intact, so the image data is written without loss.
            Assert.Equal(new byte[] { 1, 2, 255 }, image.Image);

            var copiedPage = Assert.Single(copy.Pages);
            Assert.Equal("hash-1", copiedPage.Hash);
            var items = copiedPage.PageItems.ToArray();
            Assert.Equal(4, items.Length);
            var app = Assert.IsType<AppWatchPageItem>(items[0]);
            Assert.Equal("page-2", app.TargetPageId);
            Assert.Equal(new Color(10, 20, 30), app.Color);
            Assert.Equal("ACME Ltd.", Assert.IsType<FormattedWatchPageValue>(Assert.IsType<FieldWatchPageItem>(items[1]).Value).DisplayValue);
            var unformatted = Assert.IsType<UnformattedWatchPageValue>(Assert.IsType<FieldWatchPageItem>(items[2]).Value);
            Assert.Equal(UnformattedWatchPageValueType.DateTimeWithoutYear, unformatted.Type);
            // The raw value is compared after ToLocalTime, so only the instant must survive, not
            // the DateTimeKind.
            Assert.Equal(start, Assert.IsType<DateTime>(unformatted.RawValue).ToLocalTime());
            var entry = Assert.IsType<CalendarEntryWatchPageItem>(items[3]);
            // A null location stays null rather than turning into an empty value.
            Assert.Null(entry.Location);
            var focus = Assert.IsType<TodayWatchPageFocusCondition>(Assert.Single(copiedPage.FocusConditions));
            Assert.Equal(start, focus.DateTime);
        }

        /// <summary>
        /// A field group or group passes up its children's images and navigations with their rows, so an embedded list's
        /// rows keep their icons and target pages.
        /// </summary>
        [Fact]
        public async Task GroupRenderers_KeepTheChildrensImagesAndNavigations()
        {
            var child = new WatchWidgetRenderingResult();
            child.AddPageItem(new RecordListWatchPageItem("icon", new FormattedWatchPageValue("Hoffmann"), null, "page-2"));
            child.AddImage(new AppIconWatchImageReference("icon", "app"));
            child.AddNavigation(new WatchNavigation(null));
            // The child renderer's RenderAsync answers with the prepared result, so each group
            // receives one row with an icon and one navigation.
            var (childRenderer, childFake) = Fake<IWatchWidgetRenderer>.Create();
            childFake.Answers["RenderAsync"] = _ => Task.FromResult<IWatchWidgetRenderingResult>(child);
            var groups = new (IWatchChildOwnerWidgetRenderer, DorvaLin.Core.DSL.Model.Widget.Definition.IBaseWidgetDefinition)[]
            {
                (new FieldGroupWatchWidgetRenderer(), new DorvaLin.Core.DSL.Model.Widget.Definition.FieldGroup.FieldGroupDefinition()),
                (new GroupWatchWidgetRenderer(), new DorvaLin.Core.DSL.Model.Widget.Definition.Group.GroupDefinition()),
            };
            foreach (var (group, definition) in groups)
            {
                // The definition is set before the child renderers, then rendering runs with an
                // empty context.
                group.Initialize(definition);
                group.SetChildRenderers(new[] { childRenderer });

                var result = await group.RenderAsync(new WatchRenderingContext(null));

                Assert.Equal("icon", Assert.Single(result.Images).ImageId);
                Assert.Single(result.Navigations);
            }
        }

        /// <summary>
        /// An update that waits for another caller's render builds its own content: a partial one the removals of the
        /// page ids it gave, a full one full content rather than the other caller's partial update.
        /// </summary>
        [Fact]
        public async Task WatchContentFactory_ACallWaitingForAnotherRenderGetsContentForItsOwnRequest()
        {
            var firstFlagging = new TaskCompletionSource<object>();
            var (cache, cacheFake) = Fake<IWatchContentCache>.Create();
            // The first FlagContentAsync call is held open until firstFlagging completes. Later
            // calls finish at once, so only the first render blocks and the other requests queue
            // behind it.
            cacheFake.Answers["FlagContentAsync"] = _ => cacheFake.Calls.Count(call => call == "FlagContentAsync") == 1 ? firstFlagging.Task : Task.CompletedTask;
            foreach (var name in new[] { "UnflagReferencedContentAsync", "RemoveFlaggedContentAsync", "ClearAsync" })
            {
                cacheFake.Answers[name] = _ => Task.CompletedTask;
            }
            cacheFake.Answers["GetRequiredPagesAsync"] = _ => Task.FromResult(Enumerable.Empty<WatchPage>());
            cacheFake.Answers["GetRequiredImagesAsync"] = _ => Task.FromResult(Enumerable.Empty<WatchImage>());
            // The flagged ids echo the ids passed in, so each partial result's deletions are
            // exactly the ids that request gave.
            cacheFake.Answers["GetFlaggedPageIdsAsync"] = args => Task.FromResult((IEnumerable<string>)args[0]);
            cacheFake.Answers["GetFlaggedImageIdsAsync"] = args => Task.FromResult((IEnumerable<string>)args[0]);
            var (apps, appsFake) = Fake<DorvaLin.Core.DSL.Model.InApp.IWatchInAppDefinitionRepository>.Create();
            // The in-app definition lookup returns null, so no app pages are rendered and only the
            // deletions and the partial flag are left to compare.
            appsFake.Answers["get_Item"] = _ => null;
            var (cacheManager, cacheManagerFake) = Fake<DorvaLin.Core.Base.Backend.Caching.ISessionAwareCacheManager>.Create();
            cacheManagerFake.Answers["Register"] = _ => null;
            var (clock, clockFake) = Fake<VelreRa.Util.IDateTimeInfoProvider>.Create();
            clockFake.Answers["get_Now"] = _ => DateTime.Now;
            var factory = new WatchContentFactory(apps, Fake<DorvaLin.Core.DSL.Model.IObjectTypeDefinitionRepository>.Create().Instance,
                Fake<DorvaLin.Core.Watch.Rendering.Navigation.IWatchTargetFormResolver>.Create().Instance, Fake<IWatchRendererFactory>.Create().Instance,
                Fake<DorvaLin.Core.Watch.Data.IWatchDataLoader>.Create().Instance, Fake<DorvaLin.Core.Watch.Data.IWatchImageLoader>.Create().Instance,
                cacheManager, cache, clock);

            // All three requests start before the first one's flagging is released, so the second
            // and the full request wait on the first render.
            var first = factory.CreatePartialAsync(new[] { "page-a" }, new string[0], null);
            var second = factory.CreatePartialAsync(new[] { "page-b" }, new string[0], null);
            var full = factory.CreateAsync();
            firstFlagging.SetResult(null);

            // Each partial request gets only its own page id; the full request is not handed the
            // first caller's partial content.
            Assert.Equal(new[] { "page-a" }, (await first).PageIdsToDelete);
            Assert.Equal(new[] { "page-b" }, (await second).PageIdsToDelete);
            Assert.False((await full).IsPartial);
        }

        /// <summary>
        /// A form record as scripts see it: field values read and written by name.
        /// </summary>
        private class FormRecordScriptObject : ScriptObjectBase
        {
            /// <summary>
            /// Backing store for the field values; getValue on a name that is not present throws
            /// KeyNotFoundException from the dictionary indexer.
            /// </summary>
            public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

            /// <summary>
            /// The attribute names are what scripts see, so script code writes objectType, getValue
            /// and setValue, not the .NET member names.
            /// </summary>
            [ScriptObjectProperty("objectType")]
            public string ObjectType => "Opportunity";

            [ScriptObjectMethod("getValue")]
            public object GetValue(string fieldName)
            {
                return Values[fieldName];
            }

            [ScriptObjectMethod("setValue")]
            public void SetValue(string fieldName, object value)
            {
                Values[fieldName] = value;
            }
        }

        [Fact]
        public void FormScript_OnJint_ReadsFieldValuesOfTheBoxedRecordAndSetsAnother()
        {
            var engine = new Engine();
            var record = new FormRecordScriptObject();
            record.Values["price"] = 12.5;
            record.Values["quantity"] = 4;
            var cache = new ScriptObjectInstanceCache();
            // The same cache is passed again below, which is what makes boxing the same record
            // yield the same script object.
            engine.SetValue("record", ScriptValueBoxer.ToScriptValue(engine, record, cache));

            // Script numbers are doubles, so 12.5 times 4 is stored as the double 50.0; an int
            // would fail the assertion below.
            engine.Execute("if (record.objectType === 'Opportunity') record.setValue('total', record.getValue('price') * record.getValue('quantity'));");

            Assert.Equal(50.0, record.Values["total"]);
            // The same host object boxes to the same script object, so identity holds in script.
            engine.SetValue("again", ScriptValueBoxer.ToScriptValue(engine, record, cache));
            Assert.True(engine.Execute("record === again").GetCompletionValue().AsBoolean());
            // Values coming back from script are unboxed to .NET: arrays and plain objects.
            var unboxed = ScriptValueBoxer.FromScriptValue(engine, engine.Execute("[1, 'a', null]").GetCompletionValue());
            // The script number 1 comes back as the double 1.0, and the script array as an object
            // array that keeps the null entry.
            Assert.Equal(new object[] { 1.0, "a", null }, Assert.IsType<object[]>(unboxed));
        }

        [Fact]
        public void ScriptObjectInstanceCache_EvictsAnInstanceCachedOutsideASessionWhenTheNextSessionEnds()
        {
            var cache = new ScriptObjectInstanceCache();
            var record = new FormRecordScriptObject();
            // The record is boxed while no session is open.
            ScriptValueBoxer.ToScriptValue(new Engine(), record, cache);

            cache.EnterSession();
            cache.LeaveSession();

            // Entering and then leaving a session is enough to evict the entry cached before it.
            Assert.False(cache.TryGetCachedObjectInstance(record, out _));
        }

        [Fact]
        public void ScriptError_WithLocalizedMessage_BecomesScriptLocalizedException()
        {
            var engine = new Engine();

            // A thrown plain object carrying localizedMessage and a thrown Error both surface from
            // Jint as JavaScriptException.
            var localized = Assert.Throws<JavaScriptException>(() => engine.Execute("throw { message: 'bad', localizedMessage: 'Wert ungültig' };"));
            var plain = Assert.Throws<JavaScriptException>(() => engine.Execute("throw new Error('bad');"));

            // Only the thrown object with localizedMessage is mapped to the localized exception;
            // the plain Error maps to a ScriptException.
            var localizedException = Assert.IsType<ScriptLocalizedException>(ScriptValueBoxer.FromScriptException(localized));
            Assert.Equal("Wert ungültig", localizedException.LocalizedMessage);
            Assert.IsType<ScriptException>(ScriptValueBoxer.FromScriptException(plain));
        }

        private class RecordingRecordRenderer : ICalendarRecordRenderer
        {
            /// <summary>
            /// Records each record handed to Render, so the test can check which records were drawn
            /// and in what order.
            /// </summary>
            public readonly List<DrawableRecordBase> Rendered = new List<DrawableRecordBase>();
            public double DayWidth { get; set; }
            public void Render(INGraphicsCanvas canvas, DrawableRecordBase drawableCalendarRecord, double xOffset) => Rendered.Add(drawableCalendarRecord);
        }

        private class EvenRows : IRowHeightProvider
        {
            /// <summary>
            /// Each of the 24 hours is 20 pixels high, 480 in total. Every position maps to zero,
            /// so layout does not depend on the time of day.
            /// </summary>
            public double GetTotalHeight() => 24 * 20;
            public double GetRowHeightForHour(int hour) => 20;
            public double CalculateItemHeight(DateTime startTime, DateTime endTime) => 20;
            public double GetPositionOf(DateTime dateTime) => 0;
            public double GetStartDayPosition() => 0;
            public TimeSpan GetTimeOf(double position) => TimeSpan.Zero;
            public void SetHeightForHours(double availablePixels) { }
            public double GetDefaultTotalHeight() => 24 * 20;
        }

        [Fact]
        public void CalendarContentRenderer_SkipsARecordBeforeTheSelectedDateButDrawsTheLaterOnes()
        {
            var recordRenderer = new RecordingRecordRenderer();
            // Three days are shown, starting at the selected date, on a 400-pixel-wide calendar.
            var renderer = new CalendarContentRenderer(recordRenderer, new PointsArePixels(), new EvenRows())
                { CalendarWidth = 400, SelectedDate = new DateTime(2026, 5, 4), NumberOfDisplayedDays = 3 };
            var later = new PublicHolidayDrawableRecord(new DateTime(2026, 5, 5), new DateTime(2026, 5, 6), "Later");
            // The earlier record ends exactly at the start of the selected day, so it is outside
            // the shown range. The later one starts the day after and lies inside the three days.
            renderer.ItemsSource = new List<DrawableRecordBase> { new PublicHolidayDrawableRecord(new DateTime(2026, 5, 3), new DateTime(2026, 5, 4), "Earlier"), later };

            renderer.Render(new RecordingChartCanvas());

            // Only the later record reaches the record renderer.
            Assert.Equal(new[] { later }, recordRenderer.Rendered);
        }

        private class PointsArePixels : IDeviceDependentSizeCalculator
        {
            /// <summary>
            /// One point equals one pixel. The int version truncates, so 2.7 points become 2
            /// pixels.
            /// </summary>
            public double ConvertPointsToDrawingPixels(double points) => points;

            public int ConvertPointsToPixels(double points) => (int) points;
        }

        /// <summary>
        /// The recording NGraphics canvas with the framework's text call of the renderers.
        /// </summary>
        private class RecordingChartCanvas : Canvas, INGraphicsCanvas
        {
            /// <summary>
            /// Adapts the renderers' text call to the base canvas, keeping only the text, frame,
            /// font size and colour. The alignment and text options are passed over.
            /// </summary>
            public void DrawText(string text, Rect frame, CrossFont font, NGraphics.Color nGraphicsColor,
                CrossTextHorizontalAlignment horizontalAlignment = CrossTextHorizontalAlignment.Left,
                CrossTextVerticalAlignment verticalAlignment = CrossTextVerticalAlignment.Top, CrossTextOptions textOptions = CrossTextOptions.NoClip)
            {
                DrawText(text, frame, new Font("", font.Size), TextAlignment.Left, null, new SolidBrush(nGraphicsColor));
            }
        }

        private static ChartData ChartOf(GroupedValuesChartType type, params decimal[] values)
        {
            // Group i gets the label "G" + i and the colour red 200, green 40·i, blue 0. The fills
            // of successive values therefore differ only in green: 0, 40, and so on.
            var items = values.Select((value, index) => (IGroupedWidgetValue) new GroupedWidgetValue("G" + index, value.ToString(), value, new Color(200, (byte) (40 * index), 0), null));
            return new ChartData(new GroupedWidgetValues(items, value => value.ToString())) { ChartType = type };
        }

        [Fact]
        public void ChartRenderer_LaysOutBarsScaledToTheLargestValueAndOneSlicePerValue()
        {
            // Registers the one-to-one calculator in the global container so the renderer converts
            // points to pixels unchanged.
            IOC.RegisterSingleton<IDeviceDependentSizeCalculator>(new PointsArePixels());
            var renderer = new ChartRenderer { CanvasWidth = 400, CanvasHeight = 300, ChartData = ChartOf(GroupedValuesChartType.BAR, 10m, 30m) };
            var barCanvas = new RecordingChartCanvas();

            renderer.Render(barCanvas);

            // The values 10 and 30 give two rectangles. The first is a third as tall as the
            // second, both stand on the same baseline, and the first lies wholly left of the
            // second.
            var bars = barCanvas.Elements.Where(element => element.Kind == DrawnElementKind.Rectangle).ToList();
            Assert.Equal(2, bars.Count);
            Assert.Equal(bars[1].Bounds.Height / 3, bars[0].Bounds.Height, 6);
            Assert.Equal(bars[0].Bounds.Bottom, bars[1].Bounds.Bottom, 6);
            Assert.True(bars[0].Bounds.Right < bars[1].Bounds.Left);

            renderer.ChartData = ChartOf(GroupedValuesChartType.PIE, 1m, 3m);
            var pieCanvas = new RecordingChartCanvas();
            renderer.Render(pieCanvas);

            // Each slice is filled in its group's colour (and outlined in white): the quarter first,
            // then the three quarters, whose outline spans the whole circle's width.
            var slices = pieCanvas.Elements.Where(element => element.Kind == DrawnElementKind.Path && element.Color.R == 200).ToList();
            // The slices come in value order: green 0 for the value 1 (a quarter of 4), then green
            // 40 for the value 3.
            Assert.Equal(new[] { 0, 40 }, slices.Select(slice => (int) slice.Color.G));
            Assert.True(slices[1].Bounds.Width > slices[0].Bounds.Width);
            // Nothing is drawn for a chart whose values add up to no share at all.
            renderer.ChartData = ChartOf(GroupedValuesChartType.PIE, 0m, 0m);
            var emptyCanvas = new RecordingChartCanvas();
            renderer.Render(emptyCanvas);
            Assert.Empty(emptyCanvas.Elements);
            renderer.ChartData = ChartOf(GroupedValuesChartType.FUNNEL, 0m, 0m);
            var emptyFunnelCanvas = new RecordingChartCanvas();
            renderer.Render(emptyFunnelCanvas);
            Assert.Empty(emptyFunnelCanvas.Elements);
        }
    }
}
