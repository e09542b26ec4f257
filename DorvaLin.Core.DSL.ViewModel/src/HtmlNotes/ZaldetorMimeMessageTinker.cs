/*
 * Converts images in an HTML message body between content-id references and inline base64 data
 * URLs, so the HTML can be shown or edited with embedded images and then stored again with
 * references. Reading rewrites each img tag whose source holds "cid:" into a data URL built from
 * the message's image body parts. Saving builds a new message with the edited HTML and turns every
 * data URL built from those parts back into "cid:" plus the part's key. Both directions build the
 * data URL through CreateDataUrlSchemaPart, so the save step finds the exact text that the read
 * step inserted.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VelreRa.Rest;
using VelreRa.Util;

namespace DorvaLin.Core.DSL.ViewModel.HtmlNotes
{
    public class ZaldetorMimeMessageTinker : IZaldetorMimeMessageTinker
    {
        public string TinkeringForGet(ZaldetorMimeMessage zaldetorMimeMessage)
        {
            return InsertImagesToHtml(zaldetorMimeMessage);
        }

        public ZaldetorMimeMessage TinkeringForSave(ZaldetorMimeMessage zaldetorMimeMessage, string newHtmlContent)
        {
            return RestoreImageTags(zaldetorMimeMessage, newHtmlContent);
        }

        private ZaldetorMimeMessage RestoreImageTags(ZaldetorMimeMessage zaldetorMimeMessage, string newHtmlContent)
        {
            // The text body and image parts are carried over from the given message; only the HTML
            // changes.
            var resultMessage = new ZaldetorMimeMessage
            {
                HtmlBody = newHtmlContent,
                TextBody = zaldetorMimeMessage.TextBody,
                ImageBodyParts = zaldetorMimeMessage.ImageBodyParts
            };

            foreach (var imageBodyPart in zaldetorMimeMessage.ImageBodyParts)
            {
                var oldDataUrlSchema = CreateDataUrlSchemaPart(imageBodyPart.Value);
                string contentId = imageBodyPart.Key;
                var contentIdWithCidPrefix = "cid:" + contentId;

                // A data URL whose text was altered during editing no longer matches, so it stays
                // inline in the saved HTML.
                resultMessage.HtmlBody = resultMessage.HtmlBody.Replace(oldDataUrlSchema, contentIdWithCidPrefix);
            }

            return resultMessage;
        }

        private string InsertImagesToHtml(ZaldetorMimeMessage message)
        {
            //Inspiration: http://stackoverflow.com/questions/6864983/regex-replace-img-src

            string htmlSource = message.HtmlBody;

            MatchCollection matches = GetMatchesImageSrc(message.HtmlBody);
            var replacedImageTags = GetReplacedHtmlImageTags(message, matches);

            // String.Replace swaps every occurrence of the matched tag text. Repeated identical
            // tags are therefore all rewritten on the first pass, and later matches find nothing
            // left to replace.
            foreach (Match match in matches)
            {
                string imageSource = match.Groups[1].Value;
                htmlSource = htmlSource.Replace(match.Value, replacedImageTags[imageSource]);
            }

            return htmlSource;
        }

        /// <summary>
        /// Creates the complete image tag for every image-source from the matches
        /// </summary>
        private Dictionary<string, string> GetReplacedHtmlImageTags(ZaldetorMimeMessage message, MatchCollection matchesImageSrc)
        {
            var replacedImageTags = new Dictionary<string, string>();

            foreach (Match match in matchesImageSrc)
            {
                var imageSource = match.Groups[1].Value;
                // Each distinct source is resolved once, from the first tag that uses it.
                if (!replacedImageTags.ContainsKey(imageSource))
                {
                    replacedImageTags.Add(imageSource, ReplaceSourceIdToImage(imageSource, match.Value, message));
                }
            }

            return replacedImageTags;
        }

        /// <summary>
        /// Search for ALL img tags and extract the source attribute from them
        /// </summary>
        private MatchCollection GetMatchesImageSrc(string htmlSource)
        {
            // Group 1 holds the src value. The value ends at the first quote or space, and a quote
            // or space must follow it before the tag closes.
            return Regex.Matches(htmlSource, "<img[^>]*?src\\s*=\\s*[\"']?([^'\" >]+?)[ '\"][^>]*?>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>
        /// cid:SomeFileNameContent() => data:{image:png}-{base64}
        /// </summary>
        /// <param name="imageUrl">the current image-url from the img tag</param>
        /// <param name="imageTag">the complete image tag with all attributes</param>
        private string ReplaceSourceIdToImage(string imageUrl, string imageTag, ZaldetorMimeMessage message)
        {
            // Sources without a content id, such as ordinary web URLs, come back as the unchanged
            // tag.
            if (!imageUrl.Contains("cid:"))
            {
                return imageTag;
            }

            // For "cid:logo1", the lookup key becomes "logo1".
            var contentId = imageUrl.Replace("cid:", "");
            var imageBodyPart = message.GetImageBodyPart(contentId);
            return imageTag.Replace(imageUrl, CreateDataUrlSchemaPart(imageBodyPart));
        }

        private string CreateDataUrlSchemaPart(ImageBodyPart imagePart)
        {
            // A part with mime type "image/png" and coded image "AAA" gives
            // "data:image/png;base64, AAA", including the space after the comma.
            return string.Format("data:{0};base64, {1}", imagePart.ContentMimeType, imagePart.CodedImage);
        }
    }
}
