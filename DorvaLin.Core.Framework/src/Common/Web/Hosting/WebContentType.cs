/*
 * Holds a MIME type with an optional charset and multipart boundary as an immutable value, and
 * converts explicitly to ContentType for code that takes that type.
 */
using VelreRa.Storage;
using JetBrains.Annotations;

namespace DorvaLin.Core.Framework.Common.Web.Hosting
{
    public struct WebContentType
    {
        #region --- Lifecycle ---

        public WebContentType(
            [NotNull] string mimeType,
            [CanBeNull] string charset = null,
            [CanBeNull] string boundary = null)
        {
            MimeType = mimeType;
            Charset = charset;
            Boundary = boundary;
        }

        #endregion

        #region --- Properties ---

        [CanBeNull]
        public string MimeType { get; }
        /// <summary>
        /// Each Valid flag treats null and the empty string alike as absent.
        /// </summary>
        public bool MimeTypeValid => !string.IsNullOrEmpty(MimeType);

        [CanBeNull]
        public string Charset { get; }
        public bool CharsetValid => !string.IsNullOrEmpty(Charset);

        [CanBeNull]
        public string Boundary { get; }
        public bool BoundaryValid => !string.IsNullOrEmpty(Boundary);

        #endregion

        #region --- Casts ---

        [NotNull]
        public static explicit operator ContentType(WebContentType contentType)
        {
            // Only MimeType and Charset are passed on, so Boundary is not carried over by this
            // cast.
            return new ContentType(contentType.MimeType, contentType.Charset);
        }

        #endregion
    }
}
