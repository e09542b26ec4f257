/*
 * Sends a business card image to an OCR web service and turns the JSON reply into recognized card
 * fields. RecognizeAsync checks the network, shows a cancelable progress popup, posts the image as
 * base64 inside JSON, and parses the reply's "merged" array into fields; once shown, the popup is
 * closed on every exit from the try block. Errors in that block are logged and surface as
 * BusinessCardRecognitionFailedException, and a user cancel surfaces as
 * BusinessCardRecognitionCancelledException. The two-image overload first combines front and back
 * into one new JPEG and then recognizes that file. IsAvailable depends on the server feature set
 * and the session owner's privileges.
 */
using System.IO;
using System.Net.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Storage;
using VelreRa.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.Base.Backend.Http;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.ViewModel.Layout.Popup;
using DorvaLin.Core.DSL.ViewModel.Service.ImageScaling;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using LorleRix.Backend.Server.Feature;
using System.Net.Http.Headers;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Recognize
{
	public class BusinessCardRecognitionService : IBusinessCardRecognitionService
	{
		private const string WECAPTURE_URL = "https://ocr-service.example/api/v2/ocr";

		private static readonly ILogger Logger = LogManager.Get<BusinessCardRecognitionService>();

		private readonly IDeviceInfoProvider _deviceInfoProvider;
		private readonly IHttpClientFactory _httpClientFactory;
		private readonly IPopupViewModelFactory _popupViewModelFactory;
		private readonly IWindowManager _windowManager;
		private readonly IImageManipulationService _imageManipulationService;
		private readonly IServerFeatureSet _serverFeatureSet;
		private readonly ISession _session;
		private readonly ISettings _settings;

		public BusinessCardRecognitionService(
			IDeviceInfoProvider deviceInfoProvider,
			IHttpClientFactory httpClientFactory,
			IPopupViewModelFactory popupViewModelFactory,
			IWindowManager windowManager,
			IImageManipulationService imageManipulationService,
			IServerFeatureSet serverFeatureSet,
			ISession session,
			ISettings settings)
		{
			_deviceInfoProvider = deviceInfoProvider;
			_httpClientFactory = httpClientFactory;
			_popupViewModelFactory = popupViewModelFactory;
			_windowManager = windowManager;
			_imageManipulationService = imageManipulationService;
			_serverFeatureSet = serverFeatureSet;
			_session = session;
			_settings = settings;
		}

		/// <summary>
		/// Computed on every read, so changes in server features or in the session show up without
		/// any caching.
		/// </summary>
		public bool IsAvailable
		{
			get { return GetAvailability(); }
		}

		private bool GetAvailability()
		{
			// If the server does not offer the privileged-operation feature at all, recognition is
			// open to everyone; otherwise the session owner must hold the ALLOWCONTENTGRABBER
			// privilege.
			if (!_serverFeatureSet.ContentGrabberPrivilegedOperation.IsAvailable) { return true; }
			return _session.Owner.IsPrivilegedOperationAvailable("ALLOWCONTENTGRABBER");
		}

		public async Task<RecognizedBusinessCardFields> RecognizeAsync(ICrossPlatformFile imageFile)
		{
			// Checked before the popup is created, so this failure shows no progress UI and is not
			// logged.
			if (!_deviceInfoProvider.NetworkConnectionAvailable)
			{
				throw new BusinessCardRecognitionFailedException(Strings.ErrorMessageRequireInternetConnection);
			}

			// The popup's cancel action triggers this source, and its token is passed only to
			// SendAsync, not to request building or response parsing.
			var cancellationTokenSource = new CancellationTokenSource();
			var popup = ProgressPopupBuilder
				.CreateWithCaption(Strings.BusinessCardClassifying)
				.MakeCancelable(cancellationTokenSource.Cancel)
				.Build(_popupViewModelFactory, _windowManager);

			popup.Show();

			try
			{
				var httpClient = _httpClientFactory.Create();
				var httpRequestMessage = await CreateRequestAsync(imageFile);
				var responseMessage = await httpClient.SendAsync(httpRequestMessage, cancellationTokenSource.Token);

				// The HTTP status is not checked here, so the body of an error reply is parsed
				// like any other and is judged by its content.
				var fields = await ParseResponseAsync(responseMessage);
				return fields;
			}
			catch (OperationCanceledException) when (cancellationTokenSource.IsCancellationRequested)
			{
				// The when filter routes only cancels requested through this source here; any
				// other OperationCanceledException falls to the general handler and becomes a
				// failure.
				throw new BusinessCardRecognitionCancelledException();
			}
			catch (Exception e)
			{
				Logger.Error("Error recognizing the business card image.", e);

				// Failures raised by CreateFields keep their own display text, and everything else
				// is wrapped with the generic unknown-error text; both are logged first.
				if (e is BusinessCardRecognitionFailedException) { throw; }

				throw new BusinessCardRecognitionFailedException(Strings.ErrorMessageUnknownError, e);
			}
			finally
			{
				popup.Close();
			}
		}

		public async Task<RecognizedBusinessCardFields> RecognizeAsync(ICrossPlatformFile frontImageFile, ICrossPlatformFile backImageFile)
		{
			// The combined file is placed in the front image's folder, and this method does not
			// delete it afterwards.
			var combinedImageFile = frontImageFile.Folder.GetFile($"{GUID.Generate()}-combined.jpg");

			try
			{
				await _imageManipulationService.CombineImageFilesAsync(frontImageFile, backImageFile, combinedImageFile);
			}
			catch (ImageManipulationException e)
			{
				// Only ImageManipulationException is translated here; combining happens before any
				// popup or network check.
				Logger.Error("Error combining business card front and back image.", e);
				throw new BusinessCardRecognitionFailedException(Strings.ErrorMessageUnknownError, e);
			}

			var fields = await RecognizeAsync(combinedImageFile);
			return fields;
		}

		private async Task<HttpRequestMessage> CreateRequestAsync(ICrossPlatformFile imageFile)
		{
			// A non-empty OcrServiceUrl setting overrides WECAPTURE_URL, and a null or empty
			// setting falls back to it.
			var request = new HttpRequestMessage(HttpMethod.Post, string.IsNullOrEmpty(_settings.OcrServiceUrl.Value) ? WECAPTURE_URL : _settings.OcrServiceUrl.Value);

			request.Content = await CreateRequestContentAsync(imageFile);

			return request;
		}

		private async Task<HttpContent> CreateRequestContentAsync(ICrossPlatformFile imageFile)
		{
			var jsonBuilder = new StringBuilder();
			// The body is assembled by hand in the shape {"image": "<base64>"} instead of through
			// a JSON serializer.
			jsonBuilder.Append(@"{""image"": """);

			var imageStream = await imageFile.ReadStreamAsync();
			var base64String = Base64StreamConverter.ConvertStreamToBase64(imageStream);

			jsonBuilder.Append(base64String);
			jsonBuilder.Append(@"""}");

			var content = new StringContent(jsonBuilder.ToString(), Encoding.UTF8, "application/json");

			return content;
		}

		private async Task<RecognizedBusinessCardFields> ParseResponseAsync(HttpResponseMessage response)
		{
			using (Stream stream = await response.Content.ReadAsStreamAsync())
			using (var sreader = new StreamReader(stream))
			using (var jreader = new JsonTextReader(sreader))
			{
				// A top-level value that is not an object becomes null here, which CreateFields
				// then reports as an empty response.
				var responseJObject = await JToken.ReadFromAsync(jreader) as JObject;
				var fields = CreateFields(responseJObject);

				return fields;
			}
		}

		private RecognizedBusinessCardFields CreateFields(JObject responseJObject)
		{
			// Expected reply shapes: {"merged": [{"fieldName": ..., "fieldValue": ...}, ...]} on
			// success, or {"message": ...} on failure.
			var mergedArray = responseJObject?["merged"]?.Value<JArray>();

			if (mergedArray == null)
			{
				var message = responseJObject?["message"]?.Value<string>();

				if (!string.IsNullOrEmpty(message))
				{
					// The server's message becomes the exception's Message, while the user is
					// shown the localized failure text.
					throw new BusinessCardRecognitionFailedException(Strings.BusinessCardRecognitionFailedMessage, message);
				}
				else
				{
					// RecognizeAsync wraps this plain Exception into a failure that carries the
					// unknown-error text.
					throw new Exception("The OCR respose is empty or does not contain a \"merged\" element.");
				}
			}

			var fields = new EditableRecognizedBusinessCardFields();
			// Degree and title entries are joined into one title, degrees in front and titles
			// after, in reply order; for example, title "Manager", then degree "Dr.", then title
			// "Sales" gives "Dr. Manager Sales".
			var titlePrefix = string.Empty;

			foreach (var fieldObject in mergedArray.OfType<JObject>())
			{
				var fieldName = fieldObject["fieldName"]?.Value<string>();
				var fieldValue = fieldObject["fieldValue"]?.Value<string>()?.Trim();

				// Entries without a name, or with a value that is empty after trimming, are
				// skipped.
				if (string.IsNullOrEmpty(fieldName) || string.IsNullOrEmpty(fieldValue)) { continue; }

				switch (fieldName)
				{
					case "notes":
						// Notes from several "notes" entries accumulate, and duplicates are
						// removed only within a single entry.
						fields.AddNotes(ReadNotesLines(fieldValue));
						break;
					case "degree":
						titlePrefix = $"{fieldValue} {titlePrefix}".Trim();
						break;
					case "title":
						titlePrefix = $"{titlePrefix} {fieldValue}".Trim();
						break;
					default:
						// Any other name is stored as is, and a repeated name keeps the last
						// value.
						fields.SetField(fieldName, fieldValue);
						break;
				}
			}

			// Written after the loop so that every degree and title part has been joined first.
			if (!string.IsNullOrEmpty(titlePrefix))
			{
				fields.SetField("title", titlePrefix);
			}

			return fields;
		}

		private IEnumerable<string> ReadNotesLines(string fieldValue)
		{
			// Splits on semicolons, trims each part, drops empty parts and removes repeats; for
			// example, "a; b;;a " gives "a" and "b".
			return fieldValue.Split(';').Select(part => part.Trim()).Where(part => !string.IsNullOrEmpty(part)).Distinct();
		}
	}
}
