using System.Collections.Generic;

namespace VelreRa.Rest
{
    /// <summary>
    /// A formatted note as a MIME message: the HTML body, its plain text alternative and the
    /// images the HTML refers to as "cid:" sources, keyed by content id.
    /// </summary>
    public class ZaldetorMimeMessage
    {
        public string ETag { get; set; }

        public string HtmlBody { get; set; }

        public string TextBody { get; set; }

        public IDictionary<string, ImageBodyPart> ImageBodyParts { get; set; } = new Dictionary<string, ImageBodyPart>();

        /// <summary>
        /// Null when the message holds no image with this content id.
        /// </summary>
        public ImageBodyPart GetImageBodyPart(string contentId)
        {
            return ImageBodyParts.TryGetValue(contentId, out var imageBodyPart) ? imageBodyPart : null;
        }
    }

    /// <summary>
    /// One image of a MIME message: its MIME type (e.g. image/png) and its content as base64.
    /// </summary>
    public class ImageBodyPart
    {
        public string ContentMimeType { get; set; }

        public string CodedImage { get; set; }
    }
}
