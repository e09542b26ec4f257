/*
 * Tests ReportWebRequestHandler's routes and ReportViewerViewModel over report files written to a
 * per-instance temp folder, then checks the pie chart renderer's top legend layout on a canvas
 * with fixed text metrics. Requests, the backend, system services, grouped values and the canvas
 * all come from DslViewModelAddressDuplicateCheckTests.Fake, whose Answers dictionary maps member
 * names (getters as get_Name) to delegates that receive the call's arguments. The report tests
 * assert on what those delegates captured: the GenerateReport arguments and the objects passed to
 * LaunchFileAsync and OpenUri. The chart test measures first and then draws at the measured
 * height, so the drawn label frames can be checked against the band the legend reserved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Widget.Definition.Chart;
using DorvaLin.Core.DSL.Model.Widget.Definition.Report;
using DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue;
using DorvaLin.Core.DSL.ViewModel.Widget.Chart;
using DorvaLin.Core.DSL.ViewModel.Widget.Chart.Renderers;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Service.Report.Content;
using DorvaLin.Core.DSL.ViewModel.Widget.Report;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content;
using DorvaLin.Core.Framework.Form;
using LorleRix.DomainEntity;
using VelreRa.Storage;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The report viewer (ReportViewerViewModel) and the routes its JSON page reads (ReportWebRequestHandler).
    /// </summary>
    public class DslViewModelParentsReportTests
    {
        /// <summary>
        /// Each instance gets its own folder with a new GUID in its name, and xUnit builds a new
        /// instance for every test, so report files from different tests never share a folder.
        /// </summary>
        private readonly ICrossPlatformFolder _folder =
            new TempStorageProvider(Path.Combine(Path.GetTempPath(), "s5-report-" + Guid.NewGuid().ToString("N"))).TempFolder;

        /// <summary>
        /// The text is written as UTF-8 bytes, so GetSizeAsync on the result equals the UTF-8 byte
        /// count that the response length assertions compare against.
        /// </summary>
        private async Task<ICrossPlatformFile> CreateFileAsync(string name, string text)
        {
            var file = _folder.GetFile(name);
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
            {
                await file.WriteStreamAsync(stream);
            }
            return file;
        }

        /// <summary>
        /// Method answers with the given verb, and CopyBodyToAsync writes the body into the stream
        /// the handler passes as its first argument; a null body writes zero bytes.
        /// </summary>
        private static IWebRequest Request(string method, string body = null)
        {
            var (request, fake) = DslViewModelAddressDuplicateCheckTests.Fake<IWebRequest>.Create();
            fake.Answers["get_Method"] = args => method;
            fake.Answers["CopyBodyToAsync"] = args =>
            {
                var bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
                // The WriteAsync task is returned, so the handler's await finishes only once the
                // body bytes are in its stream.
                return ((Stream)args[0]).WriteAsync(bytes, 0, bytes.Length);
            };
            return request;
        }

        /// <summary>
        /// Routes here are a single segment such as "full", "metadata" or "content".
        /// </summary>
        private static WebPath Route(string segment) => WebPath.FromPathSegments(segment);

        [Fact]
        public async Task ReportRoutes_ServeTheFilesOfTheirContentAndLoadRequestedFieldsFromTheServer()
        {
            var dataObject = GUID.Generate();
            var template = GUID.Generate();
            var (backend, backendFake) = DslViewModelAddressDuplicateCheckTests.Fake<LorleRix.Backend.IBackend>.Create();
            object[] generateArgs = null;
            // Captures every argument for the later assertions and writes a fixed JSON body into
            // the file passed as the third argument; generateArgs staying null proves that no
            // generation call was made.
            backendFake.Answers["GenerateReport"] = args =>
            {
                generateArgs = args;
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes("{\"NAME\":\"generated\"}")))
                {
                    return ((ICrossPlatformFile)args[2]).WriteStreamAsync(stream);
                }
            };

            // A full JSON report: "full" answers GET with the report file; other methods and the partial routes do not.
            var fullFile = await CreateFileAsync("full.json", "{\"rows\":[1,2,3]}");
            var full = new ReportWebRequestHandler(backend, new JsonReportContent(dataObject, template, fullFile));

            var fullResponse = await full.HandleAsync(Request("GET"), Route("full"));
            Assert.Equal(HttpStatusCode.OK, fullResponse.StatusCode);
            // The content length equals the stored file's size, so the route serves full.json as
            // it is.
            Assert.Equal(await fullFile.GetSizeAsync(), ((FileWebResponseContent)fullResponse.Content).Length);
            // A known route with the wrong verb gives 405, while routes that this content kind
            // lacks, or that do not exist at all, give 404.
            Assert.Equal(HttpStatusCode.MethodNotAllowed, (await full.HandleAsync(Request("POST"), Route("full"))).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await full.HandleAsync(Request("GET"), Route("metadata"))).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await full.HandleAsync(Request("GET"), Route("other"))).StatusCode);

            // A partial report: metadata by GET; content by POST, from the stored file while no field is asked for.
            var metadataFile = await CreateFileAsync("metadata.json", "{\"fields\":[\"NAME\",\"TOWN\"]}");
            var contentFile = await CreateFileAsync("content.json", "{\"NAME\":\"stored\",\"TOWN\":\"stored\"}");
            var partial = new ReportWebRequestHandler(backend, new PartialJsonReportContent(dataObject, template, metadataFile, contentFile));

            var metadataResponse = await partial.HandleAsync(Request("GET"), Route("metadata"));
            Assert.Equal(await metadataFile.GetSizeAsync(), ((FileWebResponseContent)metadataResponse.Content).Length);
            Assert.Equal(HttpStatusCode.NotFound, (await partial.HandleAsync(Request("GET"), Route("full"))).StatusCode);
            // The content route answers only POST, so a GET is refused with 405 rather than 404.
            Assert.Equal(HttpStatusCode.MethodNotAllowed, (await partial.HandleAsync(Request("GET"), Route("content"))).StatusCode);

            // Neither an empty string nor null counts as a requested field, so the stored content
            // file is served and the backend is never asked to generate.
            var storedResponse = await partial.HandleAsync(Request("POST", "{\"fields\":[\"\", null]}"), Route("content"));
            Assert.Equal(await contentFile.GetSizeAsync(), ((FileWebResponseContent)storedResponse.Content).Length);
            Assert.Null(generateArgs);

            // Named fields: the server generates only the content of those fields into a new file beside the stored one.
            var generatedResponse = await partial.HandleAsync(Request("POST", "{\"fields\":[\"NAME\",\"\"]}"), Route("content"));
            // "NAME" is the only usable name in the request, so this time the handler calls
            // GenerateReport.
            Assert.Equal(HttpStatusCode.OK, generatedResponse.StatusCode);
            // The length matches the body that the GenerateReport answer wrote, not content.json,
            // so the response serves the newly generated file.
            Assert.Equal((long)Encoding.UTF8.GetByteCount("{\"NAME\":\"generated\"}"), ((FileWebResponseContent)generatedResponse.Content).Length);
            Assert.Equal((string)dataObject, generateArgs[0]);
            Assert.Equal((string)template, generateArgs[1]);
            // Generation targets a different path, which leaves the stored content file untouched
            // for later requests that name no fields.
            Assert.NotEqual(contentFile.Path, ((ICrossPlatformFile)generateArgs[2]).Path);
            // Argument positions 3 to 5 are pinned to false, false, true.
            Assert.Equal(new object[] { false, false, true }, generateArgs.Skip(3).Take(3).ToArray());
            // The empty entry in the request is dropped, so the field list passed at position 6
            // holds only NAME.
            Assert.Equal(new[] { "NAME" }, ((IReadOnlyCollection<FieldName>)generateArgs[6]).Select(field => (string)field).ToArray());

        }

        [Fact]
        public async Task ReportViewer_ShowsTheReportItsFormWasOpenedWithAndOpensFilesAndAddressesInAnotherApp()
        {
            // Both launch paths append their first argument to one list, so the list shows which
            // objects were opened and in what order.
            var (systemServices, systemFake) = DslViewModelAddressDuplicateCheckTests.Fake<ISystemServices>.Create();
            var launched = new List<object>();
            systemFake.Answers["LaunchFileAsync"] = args => { launched.Add(args[0]); return Task.FromResult(true); };
            systemFake.Answers["OpenUri"] = args => { launched.Add(args[0]); return null; };

            // Content reaches the viewer only through the form's navigation parameters; the viewer
            // is initialized with that form and then has its context applied, which is when it
            // reads the report.
            async Task<ReportViewerViewModel> OpenAsync(ReportContent content)
            {
                // The form the report intent opens, with the parameters GenerateReportCommandHandler passes.
                var form = new FormViewModel(null, null, null, null, null);
                ((IInternalFormViewModel)form).Initialize(null,
                    new FormNavigationSource(null, null, new FormParameters().WithParameter(new ReportFormParameter(content))));
                var viewer = new ReportViewerViewModel(null, null, null, systemServices);
                viewer.Initialize(new ReportViewerDefinition(), form);
                await viewer.ApplyContext(null);
                return viewer;
            }

            var file = await CreateFileAsync("report.pdf", "%PDF-1.4");
            // A file report exposes the very same file instance as ArchiveFile.
            var fileViewer = await OpenAsync(new FileReportContent(GUID.Generate(), GUID.Generate(), file));
            Assert.Equal(ReportType.File, fileViewer.Type);
            Assert.Same(file, fileViewer.ArchiveFile);
            Assert.True(fileViewer.CanOpenExternally);
            await fileViewer.OpenExternallyAsync();

            var uri = new Uri("https://reports.example.invalid/report/1");
            // A URL report has type WebUrl and no archive file.
            var urlViewer = await OpenAsync(new UrlReportContent(GUID.Generate(), GUID.Generate(), uri));
            Assert.Equal(ReportType.WebUrl, urlViewer.Type);
            Assert.Equal(uri, urlViewer.Uri);
            Assert.Null(urlViewer.ArchiveFile);
            Assert.True(urlViewer.CanOpenExternally);
            await urlViewer.OpenExternallyAsync();

            // The file went through LaunchFileAsync and the URI through OpenUri, once each and in
            // call order.
            Assert.Equal(new object[] { file, uri }, launched);

            // A form opened without report content shows nothing and offers nothing to open elsewhere.
            var emptyViewer = await OpenAsync(null);
            // Without content the viewer offers no external opening.
            Assert.False(emptyViewer.CanOpenExternally);
            // Calling OpenExternallyAsync anyway completes without launching anything; the count
            // stays at the two launches made before.
            await emptyViewer.OpenExternallyAsync();
            Assert.Equal(2, launched.Count);
        }
    }

    /// <summary>
    /// The chart renderers' legend: a top legend wraps its entries into rows, reserves exactly the rows it draws,
    /// and the chart is drawn below it.
    /// </summary>
    public class DslViewModelParentsChartTests
    {
        /// <summary>
        /// A plain list that also satisfies IGroupedWidgetValues; numbers are formatted with
        /// decimal.ToString.
        /// </summary>
        private sealed class Values : List<IGroupedWidgetValue>, IGroupedWidgetValues
        {
            public string FormatNumericValue(decimal numericValue) => numericValue.ToString();
        }

        /// <summary>
        /// Every entry gets value 10, text "10" and the same colour, so the slices are equal and
        /// only the label widths differ: "Alpha" and "Gamma" measure 50, "Beta" 40.
        /// </summary>
        private static ChartData CreateChartData(params string[] labels)
        {
            var values = new Values();
            foreach (var label in labels)
            {
                var (value, fake) = DslViewModelAddressDuplicateCheckTests.Fake<IGroupedWidgetValue>.Create();
                fake.Answers["get_GroupName"] = args => label;
                fake.Answers["get_NumericValue"] = args => (decimal?)10m;
                fake.Answers["get_FormattedValue"] = args => "10";
                fake.Answers["get_Color"] = args => new Color(200, 30, 30, 255);
                values.Add(value);
            }
            return new ChartData(values) { ChartType = GroupedValuesChartType.PIE, ShowLegend = true, LegendPosition = GroupedValuesChartLegendPosition.TOP };
        }

        // Text is 10 wide per character and 10 high; drawn texts are recorded with their frames.
        private static ICrossCanvas Canvas(double width, double height, List<(string Text, CrossRect Frame)> texts)
        {
            // Size returns the given dimensions, and DrawText records each string with its frame
            // for the layout assertions.
            var (canvas, fake) = DslViewModelAddressDuplicateCheckTests.Fake<ICrossCanvas>.Create();
            fake.Answers["get_Size"] = args => new CrossSize(width, height);
            // A null string measures as empty, giving width 0.
            fake.Answers["MeasureText"] = args => new CrossSize(10 * ((string)args[0] ?? string.Empty).Length, 10);
            fake.Answers["DrawText"] = args => { texts.Add(((string)args[0], (CrossRect)args[1])); return null; };
            fake.Answers["DrawRectangle"] = args => null;
            fake.Answers["DrawPath"] = args => null;
            return canvas;
        }

        [Fact]
        public void TopLegend_WrapsIntoTheRowsItReservesAboveTheChart()
        {
            // The width is exact and the height unspecified, so MeasureChart decides the height
            // itself, including the legend rows it needs.
            var spec = new Func<double, CrossSizeSpec>(width => new CrossSizeSpec(CrossDimensionSpec.CreateExact(width), CrossDimensionSpec.CreateUnspecified()));
            var renderer = new PieChartRenderer { ChartData = CreateChartData("Alpha", "Beta", "Gamma") };

            // Wide enough for all three entries in one row, or for one entry per row.
            var oneRow = renderer.MeasureChart(Canvas(0, 0, new List<(string, CrossRect)>()), spec(1000)).Height;
            // At width 120 each entry takes a row of its own, giving three rows.
            var threeRows = renderer.MeasureChart(Canvas(0, 0, new List<(string, CrossRect)>()), spec(120)).Height;
            // Each extra row adds one text height (10) plus one row gap, so three rows minus one
            // row is 2 × (10 + spacing), compared to six decimal places.
            Assert.Equal(2 * (10 + Dimensions.ChartLegendRowVerticalSpacing), threeRows - oneRow, 6);

            // Drawn at the measured size, the labels stand in three rows inside the reserved band, above the chart.
            var texts = new List<(string Text, CrossRect Frame)>();
            // Drawn at the narrow width with exactly the measured height.
            renderer.DrawChart(Canvas(120, threeRows, texts));
            var labels = texts.Where(text => new[] { "Alpha", "Beta", "Gamma" }.Contains(text.Text)).ToList();
            Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, labels.Select(label => label.Text).ToArray());
            // Three distinct tops means one label per row.
            Assert.Equal(3, labels.Select(label => label.Frame.Top).Distinct().Count());
            // The band ends after the top padding, three rows of height 10 and the two gaps
            // between them; with padding P and spacing S that is P + 30 + 2S.
            var legendBottom = Dimensions.ChartCanvasVerticalPadding + 3 * 10 + 2 * Dimensions.ChartLegendRowVerticalSpacing;
            // The 1e-6 margin absorbs floating-point rounding in the computed frames.
            Assert.All(labels, label => Assert.True(label.Frame.Top >= Dimensions.ChartCanvasVerticalPadding && label.Frame.Bottom <= legendBottom + 1e-6));

            // On one wide row they share a line, left to right.
            texts.Clear();
            // Drawn at width 1000 with the one-row height from the first measurement.
            renderer.DrawChart(Canvas(1000, oneRow, texts));
            labels = texts.Where(text => new[] { "Alpha", "Beta", "Gamma" }.Contains(text.Text)).ToList();
            Assert.Single(labels.Select(label => label.Frame.Top).Distinct());
            // Labels are recorded in draw order, so non-overlapping frames in this order show that
            // they run left to right.
            Assert.True(labels[0].Frame.Right <= labels[1].Frame.Left && labels[1].Frame.Right <= labels[2].Frame.Left);
        }
    }
}
