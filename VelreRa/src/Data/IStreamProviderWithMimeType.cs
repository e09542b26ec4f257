namespace VelreRa.Data
{
	/// <summary>
	/// Callers must handle a null or empty MimeType, and a known type does not guarantee support.
	/// </summary>
	public interface IStreamProviderWithMimeType : IStreamProvider
	{
		/// <summary>
		/// A MIME type/media type is an identifier for a file type. If unknown, can be empty or null.
		/// Even if a file type is known (e.g. via file extension or magic bytes), it may still be not supported.
		///
		/// Wikipedia: https://en.wikipedia.org/wiki/Media_type
		/// IANA:  https://www.iana.org/assignments/media-types/media-types.xhtml
		/// </summary>
		string MimeType { get; }
	}
}
