/*
 * Supplies the platform's standard folders, its directory separator and access to files or folders
 * by absolute path.
 */
using System.Collections.Generic;

namespace VelreRa.Storage
{
	public interface IStorageProvider
	{
		char DirectorySeparator { get; }

		ICrossPlatformFolder DataFolder { get; }
		ICrossPlatformFolder PublicFolder { get; }
		ICrossPlatformFolder SharedFolder { get; }
		ICrossPlatformFolder CacheFolder { get; }
		ICrossPlatformFolder TempFolder { get; }
		IEnumerable<ICrossPlatformFolder> InternalFolders { get; }

		ICrossPlatformFile GetExternalFile(string absolutePath, ContentType contentType = default(ContentType));
		ICrossPlatformFolder GetExternalFolder(string absolutePath);
		/// <summary>
		/// This is nullable, so a provider can leave it without a suggested limit.
		/// </summary>
		int? SuggestedMaxPathLengthForExternalApps { get; }
	}
}
