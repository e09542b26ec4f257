/*
 * Asks the backend to generate a report for a data object and template into a new file in the
 * preview folder, then sorts the result into one of the report content types. When the server
 * supports export options, a metadata-only request comes first. A JSON file type in that metadata
 * leads to a second, content-only request and partial JSON content. Otherwise one full request
 * fetches document guids, metadata and content together. A JSON result becomes archive-document or
 * JSON content, an HTML page with an iframe becomes a URL, and anything else is returned as a
 * plain file. Read failures while sorting are logged and fall through to the next case, while
 * generation failures surface as ReportLoadingException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.ViewModel.Service.Report.Content;
using DorvaLin.Core.Storage.Files;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Session;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Service.Report
{
    /// <summary>
    ///     <inheritdoc cref="IReportService"/>
    /// </summary>
    public class ReportService : IReportService
    {
        private static readonly GUID NullGuid = new GUID("00000000000000000000000000000000");
        private static readonly ILogger Logger = LogManager.Get<ReportService>();

        /// <summary>
        /// Used only to turn relative iframe addresses into absolute ones through its HTTP session.
        /// </summary>
        private readonly IBackendSession _backendSession;
        private readonly IBackend _backend;
        private readonly IStorageItemRepository _storageItemRepository;
        /// <summary>
        /// Decides whether the two-step metadata path is tried at all.
        /// </summary>
        private readonly IServerFeatureSet _serverFeatureSet;

        public ReportService(IBackendSession backendSession, IBackend backend, IStorageItemRepository storageItemRepository, IServerFeatureSet serverFeatureSet)
        {
            _backendSession = backendSession;
            _backend = backend;
            _storageItemRepository = storageItemRepository;
            _serverFeatureSet = serverFeatureSet;
        }

        /// <summary>
        ///     <inheritdoc cref="IReportService.GetViewReportAsync" />
        /// </summary>
        public async Task<ReportContent> GetViewReportAsync(GUID viewGuid, CancellationToken cancellationToken = default(CancellationToken)) => await GetTemplatedReportAsync(NullGuid, viewGuid, cancellationToken);

        /// <summary>
        ///     <inheritdoc cref="IReportService.GetTemplatedReportAsync" />
        /// </summary>
        public async Task<ReportContent> GetTemplatedReportAsync(GUID dataObjectGuid, GUID templateGuid, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Both stay null until a backend request fills them, and metadataFile reaches a result
            // only on the partial JSON path.
            ICrossPlatformFile contentFile = null;
            ICrossPlatformFile metadataFile = null;

            if (MetadataLoadingAvailable())
            {
                metadataFile = await LoadMetadataAsync(dataObjectGuid, templateGuid, cancellationToken);

                // Metadata that cannot be read or lacks FileType counts as not JSON, so the code
                // falls back to the full request instead of failing.
                if (await IsJsonReportAsync(metadataFile))
                {
                    contentFile = await LoadContentAsync(dataObjectGuid, templateGuid, cancellationToken);

                    return new PartialJsonReportContent(dataObjectGuid, templateGuid, metadataFile, contentFile);
                }

                // The metadata file is not used further once the report is known not to be JSON,
                // because the full request below asks for metadata again.
                metadataFile = null;
            }

            // Reached when metadata loading is unavailable or the report is not JSON, and makes a
            // single request with all three flags set.
            contentFile = await LoadFullReportAsync(dataObjectGuid, templateGuid, cancellationToken);

            // JSON is checked before HTML, so a JSON result never reaches the iframe scan.
            if (IsJsonFile(contentFile))
            {
                // Null means the file has no DocumentGuids array or could not be read. An empty
                // array is not null, so it still yields archive content with no documents.
                var documentGuids = await ReadArchiveDocumentGuidsAsync(contentFile);
                if (documentGuids != null)
                {
                    return new ArchiveDocumentReportContent(dataObjectGuid, templateGuid, documentGuids);
                }

                return new JsonReportContent(dataObjectGuid, templateGuid, contentFile);
            }

            if (IsHtmlFile(contentFile))
            {
                // A null URL falls through to plain file content. This happens when there is no
                // iframe, the address is not http, or the read fails.
                var url = await ReadOnlineReportUrlAsync(contentFile);
                if (url != null)
                {
                    return new UrlReportContent(dataObjectGuid, templateGuid, url);
                }
            }

            return new FileReportContent(dataObjectGuid, templateGuid, contentFile);
        }

        private Boolean MetadataLoadingAvailable()
            => _serverFeatureSet.ReportEndpointSupportsExportOptions.IsAvailable;

        private async Task<ICrossPlatformFile> LoadMetadataAsync(GUID dataObjectGuid, GUID templateGuid, CancellationToken cancellationToken)
        {
            return await GenerateReportAsync(dataObjectGuid, templateGuid,
                requestDocumentGuids: false,
                requestMetadata: true,
                requestContent: false,
                cancellationToken: cancellationToken);
        }

        private async Task<ICrossPlatformFile> LoadContentAsync(GUID dataObjectGuid, GUID templateGuid, CancellationToken cancellationToken)
        {
            return await GenerateReportAsync(dataObjectGuid, templateGuid,
                requestDocumentGuids: false,
                requestMetadata: false,
                requestContent: true,
                cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Public, unlike the two single-part loaders, and asks for document guids, metadata and
        /// content in one file.
        /// </summary>
        public async Task<ICrossPlatformFile> LoadFullReportAsync(GUID dataObjectGuid, GUID templateGuid, CancellationToken cancellationToken)
        {
            return await GenerateReportAsync(dataObjectGuid, templateGuid,
                requestDocumentGuids: true,
                requestMetadata: true,
                requestContent: true,
                cancellationToken: cancellationToken);
        }

        private async Task<ICrossPlatformFile> GenerateReportAsync(GUID dataObjectGuid, GUID templateGuid,
            Boolean requestDocumentGuids, Boolean requestMetadata, Boolean requestContent, CancellationToken cancellationToken)
        {
            try
            {
                var folder = _storageItemRepository.FilePreviewFolder;
                // Each call writes to a freshly named file, REPORT_ followed by a newly generated
                // GUID, so repeated requests do not overwrite each other's output.
                var name = $"REPORT_{GUID.Generate()}";
                var file = folder.GetFile(name);
                // The three flags choose which parts the backend writes into the file.
                await _backend.GenerateReport(dataObjectGuid, templateGuid, file,
                    requestDocumentGuids,
                    requestMetadata,
                    requestContent,
                    null,
                    cancellationToken);
                return file;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown unchanged so callers can tell it apart from a failed
                // generation.
                throw;
            }
            catch (Exception ex)
            {
                // Every other failure is wrapped, so callers of the public methods catch a single
                // exception type.
                throw new ReportLoadingException("Failed to generate report", ex);
            }
        }

        private async Task<Boolean> IsJsonReportAsync(ICrossPlatformFile reportFile)
        {
            try
            {
                var reportParams = await ReadJsonAsync(reportFile);
                // FileType is compared case-insensitively, so "JSON" and "Json" both match. A
                // missing FileType gives null, and the Equals call then throws, which is caught
                // below as false.
                return reportParams.Value<String>("FileType").Equals("json", StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to read report FileType", ex);
                return false;
            }
        }

        /// <summary>
        /// Requires both a .json extension or no extension, and a valid application/json MIME type.
        /// The extension compare is case-sensitive, so a name ending in .JSON fails.
        /// </summary>
        private Boolean IsJsonFile(ICrossPlatformFile reportFile)
            => (!Path.HasExtension(reportFile.Name) || ".json".Equals(Path.GetExtension(reportFile.Name)))
               && reportFile.ContentType.MimeTypeValid && reportFile.ContentType.MimeType.Equals("application/json");

        private async Task<IReadOnlyCollection<GUID>> ReadArchiveDocumentGuidsAsync(ICrossPlatformFile reportFile)
        {
            try
            {
                var reportParams = await ReadJsonAsync(reportFile);
                var documentGuids = reportParams.Value<JArray>("DocumentGuids");
                // Null or empty entries are skipped, so an array holding an empty string and one
                // non-empty GUID string yields one GUID. A missing DocumentGuids key yields null
                // through the null-conditional.
                return documentGuids?
                    .Select(guid => guid.Value<String>())
                    .Where(guid => !String.IsNullOrEmpty(guid))
                    .Select(guid => new GUID(guid))
                    .ToArray();
            }
            catch (Exception ex)
            {
                Logger.Error("Failed reading document guids", ex);
                return null;
            }
        }

        private async Task<JObject> ReadJsonAsync(ICrossPlatformFile reportFile)
        {
            // All three readers are disposed once deserialization finishes, which closes the file
            // stream.
            using (var stream = await reportFile.ReadStreamAsync())
            using (var streamReader = new StreamReader(stream))
            using (var jsonReader = new JsonTextReader(streamReader))
            {
                return new JsonSerializer().Deserialize<JObject>(jsonReader);
            }
        }

        /// <summary>
        /// Only the name suffix is checked, case-insensitively, so .HTM and .Html also count.
        /// </summary>
        private Boolean IsHtmlFile(ICrossPlatformFile reportFile)
            => reportFile.Name.EndsWith(".htm", StringComparison.OrdinalIgnoreCase)
               || reportFile.Name.EndsWith(".html", StringComparison.OrdinalIgnoreCase);

        private async Task<Uri> ReadOnlineReportUrlAsync(ICrossPlatformFile reportFile)
        {
            try
            {
                var reportContent = await reportFile.ReadStringAsync();
                var url = GetUrlFromReportPage(reportContent);
                var validatedUrl = ValidateUrl(url);
                // An empty result from validation maps to null, so callers test a single value.
                return String.IsNullOrEmpty(validatedUrl) ? null : new Uri(validatedUrl);
            }
            catch (Exception ex)
            {
                Logger.Error("Error reading downloaded report file", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns an absolute http or https address, or an empty string.
        /// </summary>
        private String ValidateUrl(String url)
        {
            var validUrl = String.Empty;
            if (String.IsNullOrEmpty(url))
                return validUrl;

            if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
                validUrl = url;

            // A relative address is resolved against the backend session. Because this check runs
            // second, its result replaces the absolute one if both checks accept the string.
            if (Uri.IsWellFormedUriString(url, UriKind.Relative))
                validUrl = ConvertToAbsoluteUrl(url);

            if (String.IsNullOrEmpty(validUrl) || !validUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                validUrl = String.Empty;

            return validUrl;
        }

        private String ConvertToAbsoluteUrl(String relativePath)
        {
            return _backendSession.HttpSession.ComposeUri(relativePath).AbsoluteUri;
        }

        private String GetUrlFromReportPage(String htmlContent)
        {
            if (String.IsNullOrEmpty(htmlContent))
                return String.Empty;

            // Only the first iframe is examined. The src search starts at its position, so a src
            // earlier in the page is ignored.
            int innerPos = htmlContent.IndexOf("<iframe", StringComparison.OrdinalIgnoreCase);

            if (innerPos >= 0)
            {
                var url = GetTextBetween(htmlContent, @"src=""", @"""", innerPos);
                // Null from a missing src or closing quote passes through. Otherwise encoded
                // ampersands are decoded, so a.htm?x=1&amp;y=2 becomes a.htm?x=1&y=2.
                return url == null ? null : url.Replace("&amp;", "&");
            }
            return String.Empty;
        }

        /// <summary>
        /// Returns the text after the first startTag at or beyond searchPos, up to the next endTag,
        /// or null if either tag is absent.
        /// </summary>
        private String GetTextBetween(String text, String startTag, String endTag, Int32 searchPos)
        {
            var start = text.IndexOf(startTag, searchPos, StringComparison.OrdinalIgnoreCase);
            if (start < 0)
                return null;

            // Skips past the tag so the result excludes it. With src=" found at index 20, the
            // value starts at 25.
            start += startTag.Length;

            var end = text.IndexOf(endTag, start, StringComparison.OrdinalIgnoreCase);
            if (end < 0)
                return null;

            return text.Substring(start, end - start);
        }
    }
}
