/*
 * Reads the report content from the form parameter in ApplyContext and exposes one of three kinds.
 * A report file or a web address is stored and can be opened externally. JSON content is served by
 * a local hosting session, and the viewer binds to the Uri and Channel built for it. That session
 * is created on the first JSON report and reused after that. Each JSON apply swaps the report
 * handlers and the channel, and OnUnload disposes the channel and the session.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.DSL.Model.Widget.Definition.Report;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Service.Report.Content;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing;
using DorvaLin.Core.Framework.Common.Web.Interop;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Widget;
using LorleRix.Backend;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Report
{
    /// <summary>
    /// Shows the report the form was opened with (<see cref="ReportFormParameter"/>): a report file
    /// (ArchiveFile), a web address (Uri), or JSON report data, which the viewer page under
    /// WebContent reads from the session's "report" routes (<see cref="ReportWebRequestHandler"/>)
    /// through Uri and Channel.
    /// </summary>
    public class ReportViewerViewModel : WidgetViewModel<ReportViewerDefinition>, IReportViewerViewModel
    {
        /// <summary>
        /// GET and POST handlers are unregistered and registered on this one path, so the same
        /// constant keeps removal and registration matched.
        /// </summary>
        private static readonly WebPath ReportPath = WebPath.FromPathSegments("report");

        private readonly IWebHostingSessionFactory _webHostingSessionFactory;
        private readonly IWebViewChannelBuilderFactory _webViewChannelBuilderFactory;
        private readonly IBackend _backend;
        private readonly ISystemServices _systemServices;

        /// <summary>
        /// Stays null until a JSON report is hosted, and is reset to null in OnUnload.
        /// </summary>
        private IWebHostingSession _webHostingSession;
        private ReportType _type;
        private ICrossPlatformFile _archiveFile;
        private Uri _uri;
        private IWebViewChannel _channel;

        public ReportViewerViewModel(IWebHostingSessionFactory webHostingSessionFactory,
            IWebViewChannelBuilderFactory webViewChannelBuilderFactory, IBackend backend, ISystemServices systemServices)
        {
            _webHostingSessionFactory = webHostingSessionFactory;
            _webViewChannelBuilderFactory = webViewChannelBuilderFactory;
            _backend = backend;
            _systemServices = systemServices;
        }

        public ReportType Type
        {
            get => _type;
            private set
            {
                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }

        public ICrossPlatformFile ArchiveFile
        {
            get => _archiveFile;
            private set
            {
                _archiveFile = value;
                OnPropertyChanged(nameof(ArchiveFile));
                // CanOpenExternally is computed from this value, so bindings to it are refreshed
                // here as well.
                OnPropertyChanged(nameof(CanOpenExternally));
            }
        }

        public Uri Uri
        {
            get => _uri;
            private set
            {
                _uri = value;
                OnPropertyChanged(nameof(Uri));
                OnPropertyChanged(nameof(CanOpenExternally));
            }
        }

        public IWebViewChannel Channel
        {
            get => _channel;
            private set
            {
                _channel = value;
                OnPropertyChanged(nameof(Channel));
            }
        }

        /// <summary>
        /// A report file or a web address can be handed to another app; JSON report data is only
        /// readable through the in-app viewer page.
        /// </summary>
        public bool CanOpenExternally => Type == ReportType.File && ArchiveFile != null
                                         || Type == ReportType.WebUrl && Uri != null;

        /// <summary>
        /// Uses the same tests as CanOpenExternally. For JSON reports Uri is set but Type is Json,
        /// so nothing is opened.
        /// </summary>
        public async Task OpenExternallyAsync()
        {
            if (Type == ReportType.File && ArchiveFile != null)
            {
                await _systemServices.LaunchFileAsync(ArchiveFile);
            }
            else if (Type == ReportType.WebUrl && Uri != null)
            {
                _systemServices.OpenUri(Uri);
            }
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            // A missing owner form, missing parameters or no ReportFormParameter all give null.
            // Null, or an unknown content type, matches no case, so Type, ArchiveFile and Uri keep
            // their previous values.
            var reportContent = OwnerForm?.Parameters?.GetParameter<ReportFormParameter>()?.ReportContent;
            switch (reportContent)
            {
                case FileReportContent fileReportContent:
                    Type = ReportType.File;
                    ArchiveFile = fileReportContent.ReportFile;
                    break;
                case UrlReportContent urlReportContent:
                    Type = ReportType.WebUrl;
                    Uri = urlReportContent.Uri;
                    break;
                // Both JSON kinds share the hosting path; the content kind only changes the query
                // the page receives.
                case JsonReportContent _:
                case PartialJsonReportContent _:
                    Type = ReportType.Json;
                    await HostJsonReportAsync(reportContent);
                    break;
            }
        }

        /// <summary>
        /// The viewer page and the report data are served by one hosting session: the page from
        /// the embedded WebContent folder, the data under "report" (full, metadata, content). The
        /// page learns from its query which of them to read.
        /// </summary>
        private async Task HostJsonReportAsync(ReportContent reportContent)
        {
            if (_webHostingSession == null)
            {
                // The root folder mapping is made only when the session is created, so a later
                // JSON apply does not map it again.
                _webHostingSession = await _webHostingSessionFactory.CreateSessionAsync();
                _webHostingSession.MapFolder(WebPath.Root, new ResourceFolderWebRequestHandler(GetType(), "WebContent"));
            }

            var reportWebRequestHandler = new ReportWebRequestHandler(_backend, reportContent);
            // Removing the old handlers first means a repeated apply replaces the handler bound to
            // the earlier content. Without this, a second handler would sit on the same route.
            _webHostingSession.UnregisterHandlers("GET", ReportPath);
            _webHostingSession.UnregisterHandlers("POST", ReportPath);
            _webHostingSession.RegisterHandler("GET", ReportPath, WebDynamicRouteType.ExactAndSubPaths, reportWebRequestHandler);
            _webHostingSession.RegisterHandler("POST", ReportPath, WebDynamicRouteType.ExactAndSubPaths, reportWebRequestHandler);

            // The earlier channel is released before a new one is attached to the same session.
            Channel?.Dispose();
            Channel = _webViewChannelBuilderFactory.Create().AttachedToHostingSession(_webHostingSession).Build();
            // For example, PartialJsonReportContent gives "index.html?report=partial", and
            // JsonReportContent gives "index.html?report=full".
            var report = reportContent is PartialJsonReportContent ? "partial" : "full";
            // Set last, after the handlers and channel are ready, so the page address is published
            // only once its routes exist.
            Uri = _webHostingSession.ComposeUri(new Uri("index.html?report=" + report, UriKind.Relative));
        }

        public override void OnUnload()
        {
            // The channel is disposed before the session it was attached to. Clearing the session
            // field makes a later JSON apply create and map a new session.
            Channel?.Dispose();
            _webHostingSession?.Dispose();
            _webHostingSession = null;
            base.OnUnload();
        }
    }
}
