/*
 * Holds one crafty icon together with the local file that stores it, and gets that file on demand.
 * GetStorageFileAsync returns the file if it already exists. Otherwise it passes the backend and
 * this object to the downloader, and returns the file only when the download reports success.
 * WriteAsync streams data into that same file, and ExistsAsync checks whether it is present.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Resources;
using VelreRa.Storage;
using LorleRix.Backend;

namespace DorvaLin.Core.Storage.Files.Resources.CraftyIcons
{
	internal class CraftyIconResourceFile : ICraftyIconResourceFile
	{
		private readonly ICraftyIconResourceFileDownloader _downloader;
		private readonly ICrossPlatformFile _file;

		public CrossCraftyIcon Icon { get; }
		public string StorageFilePath => _file.Path;

		public CraftyIconResourceFile(CrossCraftyIcon icon, ICrossPlatformFile file, ICraftyIconResourceFileDownloader downloader)
		{
			_downloader = downloader;
			Icon = icon;
			_file = file;
		}

		public async Task<ICrossPlatformFile> GetStorageFileAsync(IBackend backend, CancellationToken cancellationToken = default(CancellationToken))
		{
			if (await _file.ExistsAsync().ConfigureAwait(false))
			{
				return _file;
			}
			// The downloader is given this object, so it receives both Icon and the target file.
			var success = await _downloader.DownloadAsync(backend, this, cancellationToken).ConfigureAwait(false);

			// A failed download gives null, not the file path that was never filled.
			return success ? _file : null;
		}

		public async Task<bool> ExistsAsync() => await _file.ExistsAsync()
			.ConfigureAwait(false);

		public async Task WriteAsync(Stream sourceStream, CancellationToken cancellationToken = default(CancellationToken)) => await _file
			.WriteStreamAsync(sourceStream, cancellationToken)
			.ConfigureAwait(false);
	}
}
