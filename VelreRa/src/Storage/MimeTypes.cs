/*
 * Translates between file extensions and MIME type strings through one dictionary that ignores
 * case and is used in both directions. Looking up an extension is a direct dictionary hit. The
 * reverse direction scans every entry, because several extensions share one MIME type. Keys carry
 * no leading dot, so "pdf" matches but ".pdf" does not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace VelreRa.Storage
{
/// <summary>
/// Helper class to get the mimeType for the supported extensions<br />
/// Main source:
/// http://stackoverflow.com/questions/1029740/get-mime-type-from-filename-extension#comment7858338_1029787
/// </summary>
public static class MimeTypes
{
    public const string PlainText = "text/plain";
    public const string Pdf = "application/pdf";
    public const string Html = "text/html";
    public const string Jpeg = "image/jpeg";
    public const string Png = "image/png";
    public const string Gif = "image/gif";
    public const string Bmp = "image/bmp";
    public const string Svg = "image/svg+xml";
    public const string Binary = "application/octet-stream";
    public const string Javascript = "text/javascript";
    public const string Message = "message/rfc822";
    public const string Json = "application/json";
    public const string MultipartFormData = "multipart/form-data";
    public const string Zip = "application/zip";
    public const string OutlookEMail = "application/vnd.ms-outlook";
    public const string VCard = "text/vcard";

    /// <summary>
    /// Keys compare with OrdinalIgnoreCase, so "PDF" and "pdf" find the same entry. Aliases such as
    /// htm/html and jpg/jpeg map to the same value.
    /// </summary>
    private static readonly IDictionary<string, string> ExtensionToMimeTypeMap =
        new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "pdf", Pdf }, // application/pdf
            { "html", Html }, // text/html
            { "htm", Html }, // text/html
            { "png", Png }, // image/png
            { "jpg", Jpeg }, // image/jpeg
            { "jpeg", Jpeg }, // image/jpeg
            { "gif", Gif }, // image/gif
            { "bmp", Bmp }, // image/bmp
            { "tiff", "image/tiff" },
            { "heic", "image/heic" },
            { "js", Javascript }, // text/javascript
            { "txt", PlainText }, // text/plain
            { "css", "text/css" },
            { "json", Json }, // application/json
            { "xml", "application/xml" },
            { "xhtml", "application/xhtml+xml" },
            { "ico", "image/vnd.microsoft.icon" },
            { "svg", Svg }, // image/svg+xml
            { "eot", "application/vnd.ms-fontobject" },
            { "otf", "font/otf" },
            { "ttf", "font/ttf" },
            { "woff", "font/woff" },
            { "woff2", "font/woff2" },
            { "zip", Zip }, // application/zip
            { "msg", OutlookEMail }, // application/vnd.ms-outlook
            { "vcf", VCard } // text/vcard
        };

    public static bool TryGetMimeTypeForExtension(string extension, out string mimeType)
    {
        // A null or empty extension returns false, with mimeType set to String.Empty rather than
        // null.
        if (String.IsNullOrEmpty(extension))
        {
            mimeType = String.Empty;
            return false;
        }

        // On a miss, TryGetValue sets mimeType to null, unlike the empty-input branch above.
        return ExtensionToMimeTypeMap.TryGetValue(extension, out mimeType);
    }

    public static bool TryGetExtensionForMimeType(string mimeType, out string extension)
    {
        if (String.IsNullOrEmpty(mimeType))
        {
            extension = String.Empty;
            return false;
        }

        // Collects every extension whose MIME type matches, ignoring case, and picks the longest
        // one. For example, text/html yields "html" over "htm", and image/jpeg yields "jpeg" over
        // "jpg".
        extension = ExtensionToMimeTypeMap
            .Where(extensionMimeTypePair =>
                extensionMimeTypePair.Value.Equals(mimeType, StringComparison.OrdinalIgnoreCase))
            .Select(extensionContentTypePair => extensionContentTypePair.Key)
            .OrderByDescending(possibleExtension => possibleExtension.Length)
            .FirstOrDefault();

        // FirstOrDefault gives null when no entry matches, so a miss returns false with extension
        // left null.
        return String.IsNullOrEmpty(extension) == false;
    }
}
}
