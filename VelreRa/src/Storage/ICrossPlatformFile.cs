/*
 * File abstraction that exposes its parent folder, name, paths and content type, with async
 * operations to copy, move, rename, delete, check, hash, read and write it. Content can be read or
 * written either as a string or as a stream.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VelreRa.Storage
{
	public interface ICrossPlatformFile
	{
		ICrossPlatformFolder Folder { get; }
		string Name { get; }
		string Path { get; }
		string RelativePath { get; }
		ContentType ContentType { get; set; }

		Task RenameAsync(string newName);
		Task CopyToAsync(ICrossPlatformFile destinationFile);
		Task MoveToAsync(ICrossPlatformFile destinationFile);
		Task<bool> ExistsAsync();
		Task DeleteAsync();
		Task<bool> IsReadableAsync();
		Task<bool> IsWritableAsync();
		Task<long> GetSizeAsync();
		Task<string> GetHash();
		Task<string> ReadStringAsync();
		Task<Stream> ReadStreamAsync();
		Task<Stream> GetWritableStreamAsync();
		Task WriteStringAsync(string content);
		/// <summary>
		/// The token is nullable and defaults to null when omitted.
		/// </summary>
		Task WriteStreamAsync(Stream content, CancellationToken? cancellationToken = default(CancellationToken?));
	}
}
