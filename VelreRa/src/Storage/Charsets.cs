using System.Collections.Generic;

namespace VelreRa.Storage
{
	/// <summary>
	/// List of character encodings which are supported on all platforms that we currently target.
	/// https://docs.microsoft.com/en-us/dotnet/api/system.text.encoding#PortabilityRemarks
	/// 
	/// Well-known character sets:
	/// https://www.iana.org/assignments/character-sets/character-sets.xhtml
	///
	/// Wikipedia:
	/// https://en.wikipedia.org/wiki/Character_encoding
	/// https://en.wikipedia.org/wiki/UTF-8
	///
	/// 
	/// Web character sets and encodings:
	/// https://www.w3.org/International/O-charset
	///
	/// </summary>
	public static class Charsets
	{
        /// <summary>
        /// UTF-8 (Universal character encoding); IANA character set name: "UTF-8"
        /// </summary>
        public const string UTF8 = "UTF-8";
		
		/// <summary>
		/// UTF-16 (UCS Transformation Format, 16-bit); IANA character set name: "UTF-16"
		/// </summary>
		public const string UTF16 = "UTF-16";
		
        /// <summary>
        /// UTF-32 (UCS Transformation Format, 32-bit); IANA character set name: "UTF-32"
        /// </summary>
        public const string UTF32 = "UTF-32";

        /// <summary>
        /// Latin-1 (Latin alphabet No. 1). (0x00-0xFF is identical to Unicode code chart representation.)
        /// IANA character set name: "ISO-8859-1", a.k.a. "Latin1" (as used by microsoft.); "LATIN1" (as used by PostgreSQL)
        /// </summary>
        public const string ISO_8859_1 = "ISO-8859-1";
    }
}
