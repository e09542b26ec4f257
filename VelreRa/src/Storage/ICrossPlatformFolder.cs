/*
 * Folder abstraction that gives access to named subfolders and files, and lists, creates, moves or
 * deletes its contents asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelreRa.Storage
{
	public interface ICrossPlatformFolder
	{
		string Name { get; }
		string Path { get; }
		StorageFolderLocation Location { get; }

		/// <summary>
		/// Takes several names so a nested path can be reached in one call.
		/// </summary>
		ICrossPlatformFolder GetSubFolder(params string[] subFolderNames);
		/// <summary>
		/// When the content type is omitted, the default ContentType value is used.
		/// </summary>
		ICrossPlatformFile GetFile(string filename, ContentType contentType = default(ContentType));
		Task<bool> ExistsAsync();
		Task EnsureExistsAsync();
		Task MoveToAsync(ICrossPlatformFolder newFolder);
		Task DeleteAsync();
		Task DeleteContentsAsync();
		Task<IEnumerable<ICrossPlatformFile>> GetFilesAsync();
		Task<IEnumerable<ICrossPlatformFolder>> GetFoldersAsync();
	}
}
