/*
 * Carries the result of a plain-text conversion: an optional file holding the body, plus flags for
 * emptiness and removed formatting. A null file reads as an empty string.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using VelreRa.Storage;

namespace DorvaLin.Core.Framework.Data.Text.Content.Formats
{
	internal class ConvertedPlainTextContent
	{
		private readonly ICrossPlatformFile			_plainBodyFile;

		public bool IsEmpty { get; }
		public bool FormattingRemoved { get; }

		public ConvertedPlainTextContent(ICrossPlatformFile plainBodyFile, bool isEmpty, bool formattingRemoved)
		{
			IsEmpty=isEmpty;
			FormattingRemoved=formattingRemoved;

			_plainBodyFile=plainBodyFile;
		}

		public async Task<string> ReadAsync()
		{
			if (_plainBodyFile==null)
				return string.Empty;

			// Byte-order-mark detection is turned off below, so decoding relies solely on this
			// content-type encoding.
			var encoding=_plainBodyFile.ContentType.GetEncoding();

			using (var stream=await _plainBodyFile.ReadStreamAsync())
			using (var streamReader=new StreamReader(stream, encoding, false))
				return await streamReader.ReadToEndAsync();
		}

		public static ConvertedPlainTextContent Empty { get; }=new ConvertedPlainTextContent(null, true, false);
	}
}
