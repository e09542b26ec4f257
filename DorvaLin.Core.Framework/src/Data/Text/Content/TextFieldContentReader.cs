/*
 * Builds a TextFieldContent for one text field, driven by a TextFieldDescription. The text can
 * come from a plain field value, a formatted field value, a server-rendered formatted body or an
 * email body. ReadContentAsync chooses between the formatted and unformatted paths, and the
 * formatted path branches on the content format and then on the ContentAccess mode. Failures,
 * missing server support and unsupported types mostly fall back to the unformatted field, marked
 * read-only with a TextFieldProblem, or mark the content unavailable. Bodies are written as files
 * into the content's folder before being attached.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Storage;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Services.Text;
using DorvaLin.Core.Storage.Files;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Text.Content
{
	/// <summary>
	/// Keeps no per-call state beyond its injected services, so each read builds and fills a fresh
	/// content object.
	/// </summary>
	internal class TextFieldContentReader : ITextFieldContentReader
	{
		/// <summary>
		/// File id for the body; GetFile appends an extension when MimeTypes knows the body's MIME
		/// type.
		/// </summary>
		private const string BODY_FILENAME = "index";
		/// <summary>
		/// File id for an MHTML message value written before it is handed to the converter.
		/// </summary>
		private const string MESSAGE_FILENAME = "message";
		private static readonly ILogger Logger = LogManager.Get<TextFieldContentReader>();

		private readonly IBackendTextFieldHandler _backendTextFieldHandler;
		private readonly IServerFeatureSet        _serverFeatureSet;
		private readonly IStorageItemRepository   _storageItemRepository;
		private readonly IBackend                 _backend;
		private readonly ITextFieldContentConverter _textFieldContentConverter;

		public TextFieldContentReader(IBackendTextFieldHandler backendTextFieldHandler, IServerFeatureSet serverFeatureSet, IStorageItemRepository storageItemRepository, IBackend backend, ITextFieldContentConverter textFieldContentConverter)
		{
			_backendTextFieldHandler = backendTextFieldHandler;
			_serverFeatureSet = serverFeatureSet;
			_storageItemRepository = storageItemRepository;
			_backend = backend;
			_textFieldContentConverter = textFieldContentConverter;
		}

		/// <summary>
		/// Problems on the handled paths are recorded on the returned content rather than thrown,
		/// so callers check its state instead of catching.
		/// </summary>
		public async Task<ITextFieldContent> ReadContentAsync(ICoreField sourceField, TextFieldDescription description)
		{
			var content = new TextFieldContent(_storageItemRepository.FieldContentFolder);

			// Applied before any loading and without a problem; later steps may add a read-only
			// marking that carries a specific TextFieldProblem.
			if (description.ReadOnly)
			{
				content.MakeReadonly();
			}

			if (description.Formatted)
			{
				await SetFormattedContentAsync(content, sourceField, description);
			}
			else
			{
				await SetUnformattedContentAsync(content, sourceField, description);
			}

			return content;
		}

		private async Task SetFormattedContentAsync(TextFieldContent content, ICoreField sourceField, TextFieldDescription description)
		{
			// The format is decided by the backend handler from the wrapped data object, not by
			// the description alone.
			var format = _backendTextFieldHandler.GetContentFormat(sourceField.CoreDataObject.WrappedDataObject, description);
			if (format == TextFieldContentFormat.Rtf || format == TextFieldContentFormat.Rvf)
			{
				Logger.Warn($"Text field content format {format} not supported");
				// Rtf and Rvf formats fall back to the plain-text field and become
				// read-only, so formatted content is never edited here.
				await SetFallbackUnformattedContentAsync(content, sourceField, description, TextFieldProblem.UnsupportedFormat);
			}
			else if (format == TextFieldContentFormat.Plain && !string.IsNullOrEmpty(description.UnformattedContentFieldName))
			{
				// Plain format with an unformatted field configured reads that field directly
				// instead of going through ContentAccess.
				await SetUnformattedContentAsync(content, sourceField, description);

				// The plain text is still loaded, but formatting is switched off when the server
				// cannot provide formatted content.
				if (description.ContentAccess == TextFieldContentAccess.BackendFormattedFieldContent && !_serverFeatureSet.FormattedTextFieldEndpoint.IsAvailable)
				{
					Logger.Warn("Formatting content not supported on server");
					content.DisableFormatting();
				}
			}
			else
			{
				// Reached for Html, Mhtml and Plain formats without an unformatted field, and for
				// any other format the handler returns.
				switch (description.ContentAccess)
				{
					case TextFieldContentAccess.FieldValue:
						await SetContentFromFieldValueAsync(content, sourceField, description, format);
						break;
					case TextFieldContentAccess.BackendFormattedFieldContent:
						await SetContentFromBackendFormattedContentAsync(content, sourceField, description);
						break;
					case TextFieldContentAccess.BackendEmailBody:
						await SetContentFromBackendEmailBodyAsync(content, sourceField, description);
						break;
					default:
						Logger.Warn($"Text field content configuration {description.ContentAccess} not supported");
						content.MakeUnavailable(TextFieldProblem.UnsupportedConfiguration);
						break;
				}
			}
		}

		private async Task SetContentFromFieldValueAsync(TextFieldContent content, ICoreField sourceField, TextFieldDescription description, TextFieldContentFormat format)
		{
			// Missing read rights make the content unavailable outright, with no fallback to the
			// unformatted field.
			var fieldContent = sourceField.CoreDataObject[description.FormattedContentFieldName];
			if (fieldContent.Right == FieldRight.NoRight)
			{
				Logger.Warn("Text field content unavailable due to insufficient access rights");
				content.MakeUnavailable(TextFieldProblem.NoReadRights);
				return;
			}

			try
			{
				switch (format)
				{
					case TextFieldContentFormat.Plain:
						await AddBodyFromFieldValueAsync(content, fieldContent, "text/plain");
						break;

					case TextFieldContentFormat.Html:
						await AddBodyFromFieldValueAsync(content, fieldContent, "text/html");
						break;

					case TextFieldContentFormat.Mhtml:
						// The value is stored as a message file in the content folder and then
						// reopened as a stream, because the converter takes a stream rather than a
						// string.
						var message = fieldContent.GetValue<string>();
						var messageFile = GetFile(content, MESSAGE_FILENAME, new ContentType("message/rfc822", null));
						await messageFile.WriteStringAsync(message);

						using (var stream = await messageFile.ReadStreamAsync())
						{
							await _textFieldContentConverter.SetMessageToContentAsync(content, stream);
						}
						break;

					default:
						Logger.Warn($"Text field content format {format} not supported");
						content.MakeUnavailable(TextFieldProblem.UnsupportedFormat);
						break;
				}

				// Runs only after a body was added without an exception; any right below Full, in
				// enum order, leaves the text viewable but not editable.
				if (fieldContent.Right < FieldRight.Full)
				{
					Logger.Warn("Text field content readonly due to insufficient access rights");
					content.MakeReadonly(TextFieldProblem.NoEditRights);
				}
			}
			catch (Exception e)
			{
				// A format or parse failure falls back to the unformatted field, read-only with
				// FailedParsingContent; if that field is missing too, the content also ends up
				// unavailable.
				Logger.Error($"Failed setting formatted field content from field {fieldContent.FieldName}.", e);
				await SetFallbackUnformattedContentAsync(content, sourceField, description, TextFieldProblem.FailedParsingContent);
			}
		}

		private async Task SetContentFromBackendFormattedContentAsync(TextFieldContent content, ICoreField sourceField, TextFieldDescription description)
		{
			// Without the server endpoint there is no request at all, only the read-only fallback.
			if (!_serverFeatureSet.FormattedTextFieldEndpoint.IsAvailable)
			{
				Logger.Warn("Loading formatted content from server not supported");
				await SetFallbackUnformattedContentAsync(content, sourceField, description, TextFieldProblem.MissingFormattedContentServerSupport);
				return;
			}

			try
			{
				// The response is disposed when this block ends, so its stream is fully copied or
				// converted inside it.
				using (var response = await _backend.GetFormattedFieldContent(sourceField.CoreDataObject.ObjectTypeName, sourceField.CoreDataObject.GGUID, description.FormattedBackendAccessFieldName))
				{
					// An empty or missing response is not an error: the unformatted field is used
					// if configured, and otherwise an empty plain body is added so the content
					// still has a body, left unmarked as non-empty.
					if (response == null || response.ContentLength == 0)
					{
						if (!string.IsNullOrEmpty(description.UnformattedContentFieldName))
						{
							await SetUnformattedContentAsync(content, sourceField, description);
						}
						else
						{
							await AddBodyFromStringAsync(content, string.Empty, "text/plain");
						}
					}
					else
					{
						switch (response.ContentType.MimeType)
						{
							case "text/plain":
							case "text/html":
								await AddBodyFromStreamAsync(content, response.Stream, response.ContentType);
								// The ETag is stored only when the body really came from the
								// server.
								content.ETag = response.ETag;
								break;

							case "message/rfc822":
								await _textFieldContentConverter.SetMessageToContentAsync(content, response.Stream);
								content.ETag = response.ETag;
								break;

							default:
								Logger.Warn($"Text field content type {response.ContentType.MimeType} not supported");
								// Any other MIME type falls back read-only with UnsupportedFormat.
								await SetFallbackUnformattedContentAsync(content, sourceField, description, TextFieldProblem.UnsupportedFormat);
								break;
						}
					}
				}
			}
			catch (NoConnectionException e)
			{
				// Caught before the general BackendException handler, so a missing connection gets
				// NoConnection rather than the generic load failure.
				Logger.Error("Failed loading formatted field content from backend because device has no internet connection", e);
				await SetFallbackUnformattedContentAsync(content, sourceField, description, TextFieldProblem.NoConnection);
			}
			catch (BackendException e)
			{
				Logger.Error("Failed loading formatted field content from backend.", e);
				await SetFallbackUnformattedContentAsync(content, sourceField, description, TextFieldProblem.FailedLoadingContentFromServer);
			}
			catch (Exception e)
			{
				Logger.Error("Failed setting formatted field content from backend.", e);
				await SetFallbackUnformattedContentAsync(content, sourceField, description, TextFieldProblem.FailedParsingContent);
			}
		}

		private async Task SetContentFromBackendEmailBodyAsync(TextFieldContent content, ICoreField sourceField, TextFieldDescription description)
		{
			try
			{
				// The email body is requested by the object's GGUID alone, with no field name.
				using (var response = await _backend.GetEmailBody(sourceField.CoreDataObject.GGUID))
				{
					if (response == null || response.ContentLength == 0)
					{
						await SetFallbackUnformattedContentAsync(content, sourceField, description, TextFieldProblem.FailedLoadingContentFromServer);
					}
					else if (response.ContentType.MimeType != "message/rfc822")
					{
						await SetFallbackUnformattedContentAsync(content, sourceField, description, TextFieldProblem.UnsupportedFormat);
					}
					else
					{
						await _textFieldContentConverter.SetMessageToContentAsync(content, response.Stream);
						content.ETag = response.ETag;
					}
				}
			}
			catch (NotSupportedOnBackendException)
			{
				// A backend without email body support gets the editable unformatted field, with
				// no problem recorded and no read-only marking.
				await SetUnformattedContentAsync(content, sourceField, description);
			}
			catch (OfflineNotFoundException)
			{
				// Treated the same as having no connection.
				await SetFallbackUnformattedContentAsync(content, sourceField, description, TextFieldProblem.NoConnection);
			}
			catch (NoConnectionException)
			{
				await SetFallbackUnformattedContentAsync(content, sourceField, description, TextFieldProblem.NoConnection);
			}
			catch (BackendException e)
			{
				Logger.Error("Failed loading email body from backend.", e);
				await SetFallbackUnformattedContentAsync(content, sourceField, description, TextFieldProblem.FailedLoadingContentFromServer);
			}
			catch (Exception e)
			{
				Logger.Error("Failed setting email body from backend.", e);
				await SetFallbackUnformattedContentAsync(content, sourceField, description, TextFieldProblem.FailedParsingContent);
			}
		}

		private async Task SetUnformattedContentAsync(TextFieldContent content, ICoreField sourceField, TextFieldDescription description)
		{
			// Without a configured unformatted field there is nothing to show, so the content is
			// made unavailable as a configuration problem.
			if (string.IsNullOrEmpty(description.UnformattedContentFieldName))
			{
				Logger.Warn("Unformatted content field missing");
				content.MakeUnavailable(TextFieldProblem.UnsupportedConfiguration);
				return;
			}

			var fieldContent = sourceField.CoreDataObject[description.UnformattedContentFieldName];
			if (fieldContent.Right == FieldRight.NoRight)
			{
				Logger.Warn("Text field content unavailable due to insufficient access rights");
				content.MakeUnavailable(TextFieldProblem.NoReadRights);
				return;
			}

			try
			{
				await AddBodyFromFieldValueAsync(content, fieldContent, "text/plain");

				if (fieldContent.Right < FieldRight.Full)
				{
					Logger.Warn("Text field content readonly due to insufficient access rights");
					content.MakeReadonly(TextFieldProblem.NoEditRights);
				}
			}
			catch (Exception e)
			{
				Logger.Error($"Failed setting unformatted field content from field {fieldContent.FieldName}.", e);
				// This path has no further fallback, so a failure leaves the content unavailable.
				content.MakeUnavailable(TextFieldProblem.FailedParsingContent);
			}
		}

		private async Task SetFallbackUnformattedContentAsync(TextFieldContent content, ICoreField sourceField, TextFieldDescription description, TextFieldProblem problem)
		{
			await SetUnformattedContentAsync(content, sourceField, description);
			// Read-only is applied after the unformatted attempt, even when that attempt left the
			// content unavailable, so the problem is always recorded.
			content.MakeReadonly(problem);
		}

		private async Task AddBodyFromFieldValueAsync(TextFieldContent content, ICoreField bodyField, string mimeType)
		{
			// The field value is read as a string; a null value becomes an empty body in
			// AddBodyFromStringAsync.
			var rawBody = bodyField.GetValue<string>();
			await AddBodyFromStringAsync(content, rawBody, mimeType);
		}

		private async Task AddBodyFromStringAsync(TextFieldContent content, string bodyString, string mimeType)
		{
			// String bodies are always tagged UTF-8, whatever MIME type is passed.
			var bodyFile = GetBodyFile(content, new ContentType(mimeType, "UTF-8"));
			await bodyFile.WriteStringAsync(bodyString ?? string.Empty);

			var body = new TextContentBody(bodyFile);
			content.AddBody(body);

			// Whitespace-only text is still written and attached, but the content stays marked
			// empty; for example, "  " yields a body file and no non-empty flag.
			if (!string.IsNullOrWhiteSpace(bodyString))
			{
				content.MarkNonEmptyContent();
			}
		}

		private async Task AddBodyFromStreamAsync(TextFieldContent content, Stream bodyStream, ContentType contentType)
		{
			var bodyFile = GetBodyFile(content, contentType);
			await bodyFile.WriteStreamAsync(bodyStream);

			var body = new TextContentBody(bodyFile);
			content.AddBody(body);

			// The size is read from the written file because the incoming stream's length is not
			// checked; a zero-byte result leaves the content marked empty.
			var size = await bodyFile.GetSizeAsync();
			if (size > 0)
			{
				content.MarkNonEmptyContent();
			}
		}

		private ICrossPlatformFile GetBodyFile(TextFieldContent content, ContentType contentType)
		{
			return GetFile(content, BODY_FILENAME, contentType);
		}

		private ICrossPlatformFile GetFile(TextFieldContent content, string fileId, ContentType contentType)
		{
			string fileName;
			string extension;
			// With no known extension the file keeps the bare id, e.g. "index" with no dot.
			if (MimeTypes.TryGetExtensionForMimeType(contentType.MimeType, out extension))
			{
				fileName = fileId + "." + extension;
			}
			else
			{
				fileName = fileId;
			}

			// Calls with the same id and MIME type produce the same file name in the content's
			// folder.
			return content.Folder.GetFile(fileName, contentType);
		}
	}
}
