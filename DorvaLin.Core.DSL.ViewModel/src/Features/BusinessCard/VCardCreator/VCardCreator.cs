/*
 * Builds the text of a vCard 2.1 from a BusinessCard model. CreateAsync writes the header,
 * revision and kind, then passes one shared StringBuilder to static append helpers in a fixed
 * order. Each helper writes one property line or nothing, so the call order is the line order of
 * the output. The photo is the only async step: it is read, compressed by the injected image
 * service and base64 encoded before END:VCARD closes the card.
 */
using System.Text;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.DSL.ViewModel.Service.ImageScaling;
using System.Globalization;
using System.IO;
using System.Linq;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardCreator
{
    public class VCardCreator : IVCardCreator
    {
        /// <summary>
        /// Used only by AppendImageAsync; all other output comes from static helpers that need no
        /// service.
        /// </summary>
        private readonly IImageManipulationService _imageManipulationService;

        public VCardCreator(IImageManipulationService imageManipulationService)
        {
            _imageManipulationService = imageManipulationService;
        }

        public async Task<string> CreateAsync(BusinessCard businessCard)
        {
            var vCardBuilder = new StringBuilder();
            vCardBuilder.AppendLine("BEGIN:VCARD");
            vCardBuilder.AppendLine("VERSION:2.1");
            if (businessCard.Revision != null)
            {
                // Invariant culture keeps digits and separators independent of the current thread
                // culture.
                vCardBuilder.AppendLine("REV:" + businessCard.Revision.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            }

            // Every type other than Company is written as individual.
            vCardBuilder.AppendLine(businessCard.Type == BusinessCard.BusinessCardType.Company ? "KIND:org" : "KIND:individual");

            AppendFullName(vCardBuilder, businessCard);
            // N fields are family name (prefix and last name joined by a space), given name, an
            // empty additional-names field and honorific prefix. For example, "van", "Berg",
            // "Anna" and a null prefix give "N;CHARSET=utf-8:van Berg;Anna;;".
            AppendLineIfNotEmpty(vCardBuilder, true, "N:{0};{1};;{2}", Join(businessCard.LastNamePrefix, businessCard.LastName), businessCard.FirstName, businessCard.HonorificPrefix);
            AppendLineIfNotEmpty(vCardBuilder, true, "TITLE:{0}", businessCard.Title);
            AppendLineIfNotEmpty(vCardBuilder, true, "ORG:{0};{1}", businessCard.CompanyName, businessCard.Department);
            // Each helper below looks up only the first entry of its type, so at most one line per
            // type is written.
            AppendAddress(vCardBuilder, businessCard, "WORK", BusinessCard.BusinessCardAddressType.Work);
            AppendAddress(vCardBuilder, businessCard, "HOME", BusinessCard.BusinessCardAddressType.Home);
            // The Default email type is the one marked INTERNET;PREF.
            AppendEmail(vCardBuilder, businessCard, "INTERNET;PREF", BusinessCard.BusinessCardEmailType.Default);
            AppendEmail(vCardBuilder, businessCard, "WORK", BusinessCard.BusinessCardEmailType.Work);
            AppendEmail(vCardBuilder, businessCard, "HOME", BusinessCard.BusinessCardEmailType.Home);
            AppendPhone(vCardBuilder, businessCard, "WORK", BusinessCard.BusinessCardPhoneType.Work);
            AppendPhone(vCardBuilder, businessCard, "HOME", BusinessCard.BusinessCardPhoneType.Home);
            AppendPhone(vCardBuilder, businessCard, "CELL", BusinessCard.BusinessCardPhoneType.Mobile);
            // Faxes reuse the phone type enum, so a mobile fax comes out as "TEL;CELL;FAX:...".
            AppendFax(vCardBuilder, businessCard, "WORK", BusinessCard.BusinessCardPhoneType.Work);
            AppendFax(vCardBuilder, businessCard, "HOME", BusinessCard.BusinessCardPhoneType.Home);
            AppendFax(vCardBuilder, businessCard, "CELL", BusinessCard.BusinessCardPhoneType.Mobile);
            AppendUrl(vCardBuilder, businessCard, "WORK", BusinessCard.BusinessCardUrlType.Work);
            AppendUrl(vCardBuilder, businessCard, "HOME", BusinessCard.BusinessCardUrlType.Home);

            if (!string.IsNullOrEmpty(businessCard.Birthday))
            {
                vCardBuilder.AppendLine("BDAY:" + businessCard.Birthday);
            }

            if (businessCard.Image != null)
            {
                await AppendImageAsync(vCardBuilder, businessCard);
            }

            vCardBuilder.AppendLine("END:VCARD");

            return vCardBuilder.ToString();
        }

        private async Task AppendImageAsync(StringBuilder vCardBuilder, BusinessCard businessCard)
        {
            // The nested using blocks dispose both the source and the compressed stream, even if
            // compression or encoding throws.
            using (Stream image = await businessCard.Image.ReadStreamAsync())
            {
                // The fixed arguments 256 and 90 are passed through as given; their effect is
                // decided inside the image service.
                using (var compressedImage = await _imageManipulationService.CompressImageAsync(image, 256, 90))
                {
                    var base64Image = Base64StreamConverter.ConvertStreamToBase64(compressedImage);
                    vCardBuilder.AppendLine("PHOTO;ENCODING=BASE64;TYPE=JPEG:" + base64Image);
                    // In vCard 2.1 an empty line marks the end of a base64 value.
                    vCardBuilder.AppendLine();
                }
            }
        }

        private static string Join(params string[] strings)
        {
            // Drops null and empty parts before joining, so no double spaces appear. For example,
            // (null, "Anna", "van", "Berg") gives "Anna van Berg".
            return string.Join(" ", strings.Where(s => !string.IsNullOrEmpty(s)));
        }

        private static void AppendFullName(StringBuilder vCardBuilder, BusinessCard businessCard)
        {
            // A company card uses only CompanyName. A person's name is built from up to four
            // parts, and any that are missing are skipped.
            string fullName = businessCard.Type == BusinessCard.BusinessCardType.Company ? businessCard.CompanyName : Join(businessCard.HonorificPrefix, businessCard.FirstName, businessCard.LastNamePrefix, businessCard.LastName);
            AppendLineIfNotEmpty(vCardBuilder, true, "FN:{0}", fullName);
        }

        private static void AppendAddress(StringBuilder vCardBuilder, BusinessCard businessCard, string typeString, BusinessCard.BusinessCardAddressType type)
        {
            // Any further addresses of the same type are ignored. If there is none, no ADR line is
            // written.
            var address = businessCard.Addresses.FirstOrDefault(bc => bc.Type == type);

            if (address == null)
            {
                return;
            }

            AppendLineIfNotEmpty(vCardBuilder, true, "ADR;" + typeString + ":{0};;{1};{2};{3};{4};{5}", address.PostBox, address.Street, address.Town, address.State, address.ZipCode, address.Country);
        }

        private static void AppendEmail(StringBuilder vCardBuilder, BusinessCard businessCard, string typeString, BusinessCard.BusinessCardEmailType type)
        {
            var email = businessCard.Emails.FirstOrDefault(bc => bc.Type == type);

            if (email == null)
            {
                return;
            }

            // Email, phone and URL lines pass false, so they get no CHARSET parameter. Only name,
            // title, organisation and address lines get one.
            AppendLineIfNotEmpty(vCardBuilder, false, "EMAIL;" + typeString + ":{0}", email.Address);
        }

        private static void AppendPhone(StringBuilder vCardBuilder, BusinessCard businessCard, string typeString, BusinessCard.BusinessCardPhoneType type)
        {
            var phone = businessCard.PhoneNumbers.FirstOrDefault(bc => bc.Type == type);

            if (phone == null)
            {
                return;
            }

            AppendLineIfNotEmpty(vCardBuilder, false, "TEL;" + typeString + ";VOICE:{0}", phone.Number);
        }

        private static void AppendFax(StringBuilder vCardBuilder, BusinessCard businessCard, string typeString, BusinessCard.BusinessCardPhoneType type)
        {
            var phone = businessCard.FaxNumbers.FirstOrDefault(bc => bc.Type == type);

            if (phone == null)
            {
                return;
            }

            AppendLineIfNotEmpty(vCardBuilder, false, "TEL;" + typeString + ";FAX:{0}", phone.Number);
        }

        private static void AppendUrl(StringBuilder vCardBuilder, BusinessCard businessCard, string typeString, BusinessCard.BusinessCardUrlType type)
        {
            var url = businessCard.Urls.FirstOrDefault(bc => bc.Type == type);

            if (url == null)
            {
                return;
            }

            AppendLineIfNotEmpty(vCardBuilder, false, "URL;" + typeString + ":{0}", url.Address);
        }

        private static void AppendLineIfNotEmpty(StringBuilder vCardBuilder, bool specifyCharset, string formatString, params string[] parameters)
        {
            // The line is skipped only when every parameter is null, empty or whitespace. If any
            // one has text, string.Format writes the null ones as empty fields, so a department
            // "Sales" with no company name gives "ORG;CHARSET=utf-8:;Sales".
            if (parameters.All(string.IsNullOrWhiteSpace))
            {
                return;
            }

            if (specifyCharset)
            {
                // Replace affects every colon in the format string. Each caller's format has only
                // the one after the property name, so "TITLE:{0}" becomes
                // "TITLE;CHARSET=utf-8:{0}". Values are inserted afterwards, so colons inside them
                // are untouched.
                formatString = formatString.Replace(":", ";CHARSET=utf-8:");
            }

            vCardBuilder.AppendLine(string.Format(formatString, parameters.ToArray()));
        }
    }
}
