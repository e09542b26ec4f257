/*
 * Adapts a cross-platform file to IFileStreamProvider by forwarding its stream, size, extension
 * and MIME type to the wrapped file.
 */
using VelreRa.Extensions;
using VelreRa.Storage;
using System;
using System.IO;
using System.Threading.Tasks;

namespace VelreRa.Data {
	public sealed class GenericFileStreamProvider : IFileStreamProvider {
		public ICrossPlatformFile File { get; }

		public string Extension => File.GetExtensionWithoutDot();

		public string MimeType => File.ContentType.MimeType;

		public GenericFileStreamProvider(ICrossPlatformFile file) {
			File = file;
		}

		public async Task<Stream> GetStreamAsync() {
			return await File.ReadStreamAsync();
		}

		public async Task<long> GetSizeAsync() {
			return await File.GetSizeAsync();
		}

		/// <summary>
		/// The prefix check ignores case, so "Image/png" counts, and a null or empty MIME type
		/// means no image.
		/// </summary>
		public bool ContainsImage => !String.IsNullOrEmpty(MimeType) && MimeType.StartsWith(@"image/", StringComparison.OrdinalIgnoreCase);
	}
}
