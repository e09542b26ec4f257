/*
 * Builds the HTML for a map contact popup and returns it escaped so it can sit inside a JavaScript
 * string literal. GetPopupFromDataObject puts the image, name and address fragments together in
 * that order. Depending on the popup style, it adds either a whole-popup click target or a details
 * link, then escapes the whole markup. The image fragment opens a div that the address fragment
 * closes, so the name fragment must stay between them. DownloadContactImage produces the base64
 * text that the popup places in a data URI.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Maps;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Map
{
	public class MapPopupContentProvider : IMapPopupContentProvider
	{
		private readonly IImageProviders _imageProviders;
		private readonly ICrossImageLoader _crossImageLoader;

		public MapPopupContentProvider(IImageProviders imageProviders, ICrossImageLoader crossImageLoader)
		{
			_imageProviders = imageProviders;
			_crossImageLoader = crossImageLoader;
		}

		/// <summary>
		/// A null object gives an empty string with no markup. Otherwise the returned text is
		/// escaped markup, not raw HTML.
		/// </summary>
		public string GetPopupFromDataObject (ICoreDataObject dataObject, MapsPopupStyle mapsPopupStyle, string contactImage)
		{
			if (dataObject == null)
			{
				return string.Empty;
			}

            var html = new StringBuilder();
		    if (mapsPopupStyle == MapsPopupStyle.Attached)
		    {
                html.Append("<div style=\"pointer-events:none;\">");
            }
		    else
		    {
                html.Append("<div>");
            }

            // This opens the content-with-image div, and GetContactAddressPart's trailing "</div>"
            // closes it, so these two calls must keep their order.
            var userImage = GetUserImagePart(contactImage);

            if (mapsPopupStyle == MapsPopupStyle.Attached)
            {
                // Only the Attached style gets this click target, while the outer div turns off
                // pointer events. Clearing onclick after the first call keeps the handler from
                // firing twice.
                html.Append($"<div height=\"0px\" id=\"popupContainer\" onclick=\"contactLinkClicker('{(string)dataObject.GGUID}'); this.onclick=null;\"></div>");
			}

            var namePart = GetContactNamePart(dataObject);

            var addressPart = GetContactAddressPart(dataObject);

            var contactLinkPart = GetContactLinkPart(dataObject);
            
            html.Append(userImage);
            html.Append(namePart);
            html.Append(addressPart);
			// Only the Floating style shows the link; the Attached popup is clicked as a whole
			// (above).
			if (mapsPopupStyle == MapsPopupStyle.Floating)
			{
                html.Append(contactLinkPart);
            }
			html.Append("</div>");

            var result = html.ToString();

			// Escape string to avoid script injection from user-supplied values.
			return EncodeString(result);
		}

		/// <summary>
		/// A missing ISORGANISATION field counts as a person, so the person icon is used as the
		/// fallback.
		/// </summary>
		public async Task<string> DownloadContactImage(ICoreDataObject coreDataObject)
		{
			string contactImage = null;
			var isCompany = coreDataObject["ISORGANISATION"]?.GetValue<bool>() ?? false;
			contactImage = await GetEncodedUserImage(coreDataObject.GGUID, isCompany);

			return contactImage;
		}

		/// <summary>
		/// An object with no GGUID gets no link at all.
		/// </summary>
		private string GetContactLinkPart (ICoreDataObject dataObject)
		{
            var html = new StringBuilder();

            if (!string.IsNullOrEmpty(dataObject.GGUID))
			{
				html.Append("<div class=\"button-panel\">");
				html.Append($"<a onclick=\"contactLinkClicker('{(string)dataObject.GGUID}'); this.onclick=null;\">{Strings.DisplayContactDetailsMapPopupLinkTitle}</a>");
				html.Append("</div>");
			}

			return html.ToString();
		}

		/// <summary>
		/// The field suffix is the stored standard address index plus one. An index of 0 reads
		/// STREET1, ZIP1 and so on, while a missing index reads the fields with suffix 0.
		/// </summary>
		private string GetContactAddressPart (ICoreDataObject dataObject)
		{
            var html = new StringBuilder();

            int addressIndex = 0;
			var indexValue = dataObject[FieldNames.Address.StandardAddressIndex]?.GetValue<int?>();
			if (indexValue != null)
			{
				addressIndex = indexValue.Value + 1;
			}

			var street = dataObject[$"STREET{addressIndex}"]?.GetValue<string>();
			var zip = dataObject[$"ZIP{addressIndex}"]?.GetValue<string>();
			var city = dataObject[$"TOWN{addressIndex}"]?.GetValue<string>();
			var country = dataObject[$"COUNTRY{addressIndex}"]?.DisplayValue;

			if(!string.IsNullOrEmpty(street))
			{
				html.Append("<p>" + WebUtility.HtmlEncode(street) + "</p>");
			}

			// With zip "12345 " and city " Berlin" this gives "12345 Berlin". With only a city,
			// the leading space is trimmed away.
			if(!string.IsNullOrEmpty(zip) || !string.IsNullOrEmpty(city))
			{
				var zipCity = string.Empty;
				if (!string.IsNullOrEmpty(zip))
				{
					zipCity = zip.Trim();
				}
				if(!string.IsNullOrEmpty(city))
				{
					zipCity += " " + city.Trim();
				}
				html.Append($"<p>{WebUtility.HtmlEncode(zipCity.Trim())}</p>");
			}

			if (!string.IsNullOrEmpty(country))
			{
				html.Append("<p>" + WebUtility.HtmlEncode(country) + "</p>");
			}

			// This closes the div opened in GetUserImagePart, not a div opened in this method.
			html.Append("</div>");

			return html.ToString();
		}

		private string GetContactNamePart(ICoreDataObject coreDataObject)
		{
			var titleBuilder = new StringBuilder();

			// Unlike DownloadContactImage, these indexer reads use no null checks, so each of the
			// four fields is expected to be present.
			var isCompany = coreDataObject["ISORGANISATION"].GetValue<bool>();
			var organizationTitle = coreDataObject["COMPNAME"].GetValue<string>();
			var personTitle = coreDataObject["FULLNAME"].GetValue<string>();
			var isDeactivated = coreDataObject[FieldNames.Address.Deactivated].GetValue<bool>();

			void AppendPart(string className, string text)
			{
				if (string.IsNullOrEmpty(text))
				{
					return;
				}

				var encodedText = WebUtility.HtmlEncode(text);
				// Deactivated contacts have their name lines struck through. The text is
				// HTML-encoded before the <s> tags are added so the tags stay markup.
				var effectiveText = isDeactivated ? $"<s>{encodedText}</s>" : encodedText;
				titleBuilder.Append($"<p class=\"{className}\">{effectiveText}</p>");
			}

			// Companies show only the company name. Persons show their full name with the company
			// name as a subtitle, and an empty value skips its line.
			if (isCompany)
			{
				AppendPart("title", organizationTitle);
			}
			else
			{
				AppendPart("title", personTitle);
				AppendPart("subtitle", organizationTitle);
			}

			return titleBuilder.ToString();
		}

		private string GetUserImagePart(string contactImage)
		{
            var html = new StringBuilder();

            // A null image still emits the img tag, with an empty data URI.
            html.Append($"<img class =\"contact-image\" src=\"data:image/png;base64, {contactImage ?? string.Empty}\"></img>");
            html.Append("<div class=\"content-with-image\">");

            return html.ToString();
		}

		private async Task<string> GetEncodedUserImage(GUID guid, bool isCompany)
		{
			var imageBuilder = new CrossImageBuilder();
			// The address's list image is added to the builder first, followed by a person or
			// company icon resource as the fallback.
			_imageProviders.AddressImages.AddListImageToBuilder(imageBuilder, guid);

			var fallback = isCompany ? "maps_businesscard_icon_address_company" : "maps_businesscard_icon_address_person";
			imageBuilder.AddImageResource(fallback);

			var imageStream = await _crossImageLoader.GetImageStreamAsync(imageBuilder.Build());
			if (imageStream == null)
			{
				return null;
			}

			// The stream is rewound so the copy starts from its first byte.
			imageStream.Seek(0, SeekOrigin.Begin);
			byte[] inBytes;
			using (var ms = new MemoryStream())
			{
				imageStream.CopyTo(ms);
				inBytes = ms.ToArray();
			}
			// This method disposes the stream after copying it, because the bytes are already in
			// the array.
			imageStream.Dispose();

			return Convert.ToBase64String(inBytes);
		}

		private static string EncodeString(string value)
		{
			// We need to escape special characters in order to use them in javascript as string literals.
			var escapedChars = Enumerable.Range(32, 127 - 32)
				.Except(new[] {0x22, 0x27, 0x5c, 0x26, 0x3c, 0x3e, 0x2f});

			// This is a character class that excludes the allowed characters, so the regex matches
			// every character that needs escaping.
			var regExp = "[^" + string.Join("", escapedChars.Select(c => $@"\x{c:x2}").ToArray()) + "]";
			var encoder = new Regex(regExp);

			return encoder.Replace(value ?? "", match =>
			{
				var c = (int)match.Value[0];
				if (c > 127)
				{
					return $@"\u{c:x4}";
				}

				return $@"\x{c:x2}";
			});
		}
	}
}
