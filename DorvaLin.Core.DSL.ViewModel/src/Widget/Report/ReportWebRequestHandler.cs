/*
 * Serves a report's files over HTTP under three sub-paths: "full" returns the whole JSON report
 * file, "metadata" the metadata file, and "content" either the stored content file or a newly
 * generated subset of it. Which paths work depends on the runtime type of the injected report
 * content: a type mismatch gives 404, and a wrong HTTP method gives 405. For "content", the field
 * names in the POST body decide whether the backend must write a new report file. Every successful
 * answer goes through one file response step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.ViewModel.Service.Report.Content;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Report
{
	public class ReportWebRequestHandler : IWebRequestHandler
	{
		private static readonly ILogger Logger = LogManager.Get<ReportWebRequestHandler>();

		private readonly IBackend _backend;
		private readonly ReportContent _reportContent;


		public ReportWebRequestHandler(IBackend backend, ReportContent reportContent)
		{
			_backend = backend;
			_reportContent = reportContent;
		}


		public async Task<IWebResponse> HandleAsync(IWebRequest request, WebPath relevantPath)
		{
			if (relevantPath.Equals(WebPath.FromPathSegments("full")))
				return await CreateFullResponseAsync(request).ConfigureAwait(false);

			if (relevantPath.Equals(WebPath.FromPathSegments("metadata")))
				return await CreateMetadataResponseAsync(request).ConfigureAwait(false);

			if (relevantPath.Equals(WebPath.FromPathSegments("content")))
				return await CreateContentResponseAsync(request).ConfigureAwait(false);

			// Any sub-path other than the three above ends here.
			return WebResponse.CreateNotFound();
		}

		private async Task<IWebResponse> CreateFullResponseAsync(IWebRequest webRequest)
		{
			if (!"GET".Equals(webRequest.Method))
				return WebResponse.CreateMethodNotAllowed();

			// Only "full" accepts JsonReportContent; "metadata" and "content" need
			// PartialJsonReportContent.
			if (!(_reportContent is JsonReportContent reportContent))
				return WebResponse.CreateNotFound();

			return await CreateFileResponseAsync(reportContent.ReportFile).ConfigureAwait(false);
		}

		private async Task<IWebResponse> CreateMetadataResponseAsync(IWebRequest webRequest)
		{
			if (!"GET".Equals(webRequest.Method))
				return WebResponse.CreateMethodNotAllowed();

			if (!(_reportContent is PartialJsonReportContent reportContent))
				return WebResponse.CreateNotFound();

			return await CreateFileResponseAsync(reportContent.MetadataFile).ConfigureAwait(false);
		}

		private async Task<IWebResponse> CreateContentResponseAsync(IWebRequest request)
		{
			if (!"POST".Equals(request.Method))
				return WebResponse.CreateMethodNotAllowed();

			if (!(_reportContent is PartialJsonReportContent reportContent))
				return WebResponse.CreateNotFound();

			try
			{
				IReadOnlyCollection<FieldName> requestedFields = await GetRequestedFields(request).ConfigureAwait(false);

				// An empty body, a body without a "fields" array, or one holding only null or
				// empty names all land here, so the stored content file is served unchanged.
				if (!requestedFields.Any())
					return await CreateFileResponseAsync(reportContent.ContentFile).ConfigureAwait(false);

				// Each request gets its own output file, named by a new GUID, in the same folder
				// as the content file, so requests never write to one shared file.
				ICrossPlatformFile file = reportContent.ContentFile.Folder.GetFile(GUID.Generate());
				await LoadReportContentAsync(requestedFields, file).ConfigureAwait(false);

				return await CreateFileResponseAsync(file).ConfigureAwait(false);
			}
			catch (JsonSerializationException ex)
			{
				// Only serialization failures while reading the body map to 400; every other
				// failure, including report generation, maps to 500.
				Logger.Error("Failed to read requested fields", ex);
				return WebResponse.CreateBadRequest();
			}
			catch (Exception ex)
			{
				Logger.Error("Failed to load report content", ex);
				return WebResponse.CreateInternalServerError();
			}
		}

		private async Task<IWebResponse> CreateFileResponseAsync(ICrossPlatformFile file)
		{
			// The charset is taken from the file's byte order mark before the response content is
			// built from the file.
			await file.SetCharsetFromBomAsync().ConfigureAwait(false);

			var response = await FileWebResponseContent.CreateAsync(file).ConfigureAwait(false);
			return WebResponse.CreateSuccess(response);
		}


		private async Task<IReadOnlyCollection<FieldName>> GetRequestedFields(IWebRequest request)
		{
			// The body is buffered in memory so its length can be checked and the stream rewound
			// before parsing.
			using (var stream = new MemoryStream())
			{
				await request.CopyBodyToAsync(stream).ConfigureAwait(false);

				// Copying leaves the position at the end; without the rewind the reader would see
				// no input.
				stream.Position = 0;

				if (stream.Length == 0)
					return Array.Empty<FieldName>();

				using (var sr = new StreamReader(stream))
				using (var reader = new JsonTextReader(sr))
				{
					var obj = new JsonSerializer().Deserialize<JObject>(reader);
					// A JSON null body gives a null object, which the null-conditional turns into
					// no fields. For example, {"fields":["a","",null,"b"]} yields the names "a"
					// and "b".
					var fields = obj?.Value<JArray>("fields");

					if (fields == null)
						return Array.Empty<FieldName>();

					return fields
						.Select(token => token.Value<string>())
						.Where(field => !string.IsNullOrEmpty(field))
						.Select(field => (FieldName) field)
						.ToArray();
				}
			}
		}

		private async Task LoadReportContentAsync(
			IReadOnlyCollection<FieldName> requestedFields,
			ICrossPlatformFile contentFile)
		{
			// Only content is requested, not document GUIDs or metadata; the data object and
			// template come from the injected report content.
			await _backend.GenerateReport(
					dataObjectGuid: _reportContent.DataObjectGuid,
					templateGuid: _reportContent.TemplateGuid,
					outputFile: contentFile,
					requestDocumentGuids: false,
					requestMetadata: false,
					requestContent: true,
					requestedFields: requestedFields)
				.ConfigureAwait(false);
		}
	}
}
