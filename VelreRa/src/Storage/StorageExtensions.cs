/*
 * Extension methods that keep an ICrossPlatformFile's name extension and its ContentType in
 * agreement, using the MimeTypes lookup in both directions: extension to mime type when filling a
 * missing content type, and mime type to extension when renaming. The two content-type setters act
 * only when the current mime type is not valid, so an existing valid value is never overwritten.
 * Other helpers split the file name, and SetCharsetFromBomAsync reads the first four bytes of the
 * stream to set a charset while keeping the mime type.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace VelreRa.Storage
{
    public static class StorageExtensions
    {
        /// <summary>
        /// Renames the <see cref="ICrossPlatformFile"/> so that its extension matches its ContentType mimetype, when the mimetype detected for the current extension differs
        /// </summary>
        /// <param name="file"></param>
        public static async Task MatchExtensionToContentType(this ICrossPlatformFile file)
        {
            if (file.ContentType.MimeTypeValid)
            {
                // When the current extension already maps to the same mime type, ignoring case,
                // the name is left alone and no rename happens.
                if (MimeTypes.TryGetMimeTypeForExtension(file.GetExtensionWithoutDot(), out var knownExtensionMimeType))
                {
                    if (string.Equals(file.ContentType.MimeType, knownExtensionMimeType, StringComparison.OrdinalIgnoreCase))
                        return;
                }

                // If the mime type has no known extension, the file keeps its name; otherwise
                // Path.ChangeExtension replaces the last extension or appends one, so with extn
                // "pdf" both "scan.tmp" and "scan" become "scan.pdf".
                if (MimeTypes.TryGetExtensionForMimeType(file.ContentType.MimeType, out var extn))
                {
                    var fileNameWithNewExtn = Path.ChangeExtension(file.Name, $".{extn}");
                    await file.RenameAsync(fileNameWithNewExtn).ConfigureAwait(false);
                }
            }
        }

        public static void SetContentTypeByExtension(this ICrossPlatformFile file)
        {
            if (file.ContentType.MimeTypeValid)
                return;

            var guessedMimeType = GuessMimeType(file);
            // An empty guess means the extension is missing or unknown, so the generic binary type
            // is used.
            if (string.IsNullOrEmpty(guessedMimeType))
                guessedMimeType = "application/octet-stream";

            file.ContentType = new ContentType(guessedMimeType, null);
        }

        public static void SetImageContentTypeByExtension(this ICrossPlatformFile file)
        {
            if (file.ContentType.MimeTypeValid)
                return;

            var guessedMimeType = GuessMimeType(file);
            // The fallback is built from the raw extension, so "pic.WEBP" gives "image/webp" and a
            // name with no extension gives "image/".
            if (string.IsNullOrEmpty(guessedMimeType))
                guessedMimeType = "image/" + file.GetExtensionWithoutDot().ToLowerInvariant();

            file.ContentType = new ContentType(guessedMimeType, null);
        }

        private static string GuessMimeType(ICrossPlatformFile file)
        {
            // Path.GetExtension includes the dot, e.g. ".png", and the value is lowercased before
            // lookup.
            var extension = Path.GetExtension(file.Name);
            if (!string.IsNullOrEmpty(extension))
            {
                // MimeTypes.TryGetMimeTypeForExtension expects only the characters after the '.' in the extension
                var extensionWithoutDot = extension.ToLowerInvariant().Substring(1);
                if (MimeTypes.TryGetMimeTypeForExtension(extensionWithoutDot, out var mimetype))
                    return mimetype;
            }

            return string.Empty;
        }

        private static string GetExtension(this ICrossPlatformFile file)
        {
            return Path.GetExtension(file.Name);
        }

        /// <summary>
        /// Get extension without the leading '.' from <see cref="ICrossPlatformFile"/>
        /// </summary>
        /// <remarks>
        /// Assumes that the leading '.' is part of the extension
        /// </remarks>
        public static string GetExtensionWithoutDot(this ICrossPlatformFile file)
        {
            // The null check covers a null name; TrimStart removes every leading dot, not just
            // one.
            return (Path.GetExtension(file.Name) ?? string.Empty).TrimStart('.');
        }

        public static string GetNameWithoutExtension(this ICrossPlatformFile file)
        {
            var extension = file.GetExtension();
            if (string.IsNullOrEmpty(extension))
                return file.Name;

            // For "archive.tar.gz" the extension is ".gz" at index 11, giving "archive.tar"; for
            // ".gitignore" the index is 0, so the whole name is kept.
            var index = file.Name.LastIndexOf(extension, StringComparison.Ordinal);
            if (index > 0 && index < file.Name.Length - 1)
                return file.Name.Substring(0, index).TrimEnd('.');

            return file.Name.TrimEnd('.');
        }

        public static string GetGwFileType(this ICrossPlatformFile file)
        {
            // For "a.pdf" this gives "PDF"; with no extension it gives an empty string.
            return file.GetExtensionWithoutDot().ToUpperInvariant();
        }

        public static async Task SetCharsetFromBomAsync(this ICrossPlatformFile file)
        {
            try
            {
                var buffer = new byte[4];
                using (var stream = await file.ReadStreamAsync().ConfigureAwait(false))
                {
                    // A short read, such as a three-byte file holding only a UTF-8 BOM, skips
                    // detection entirely.
                    if (await stream.ReadAsync(buffer, 0, 4).ConfigureAwait(false) == 4)
                    {
                        if (TryGetCharsetFromBom(buffer, out var charset))
                        {
                            // Only the charset changes; the existing mime type is carried over.
                            file.ContentType = new ContentType(file.ContentType.MimeType, charset);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // swallow
            }
        }

        /// <summary>
        /// The UTF-32 little-endian BOM FF FE 00 00 begins with the UTF-16 little-endian BOM FF FE.
        /// Both byte orders map to the same charset name, so endianness is not recorded.
        /// </summary>
        private static bool TryGetCharsetFromBom(byte[] bom, out string charset)
        {
            // order is significant - we need to check for UTF-32 before UTF-16
            if (BomMatches(bom, 0x00, 0x00, 0xFE, 0xFF))
            {
                charset = "UTF-32";
                return true;
            }
            if (BomMatches(bom, 0xFF, 0xFE, 0x00, 0x00))
            {
                charset = "UTF-32";
                return true;
            }
            if (BomMatches(bom, 0xEF, 0xBB, 0xBF))
            {
                charset = "UTF-8";
                return true;
            }
            if (BomMatches(bom, 0xFE, 0xFF))
            {
                charset = "UTF-16";
                return true;
            }

            if (BomMatches(bom, 0xFF, 0xFE))
            {
                charset = "UTF-16";
                return true;
            }

            charset = string.Empty;
            return false;
        }

        /// <summary>
        /// Only as many leading bytes as the pattern holds are compared; callers pass at most four
        /// against the four-byte buffer.
        /// </summary>
        private static bool BomMatches(byte[] bom, params byte[] bytes)
        {
            for (var i = 0; i < bytes.Length; i++)
            {
                if (bytes[i] != bom[i])
                    return false;
            }

            return true;
        }
    }
}
