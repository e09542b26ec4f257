/*
 * Serves a stored file as response content. CreateAsync returns null for a null or missing file;
 * otherwise it reads the size once, so Length is fixed at creation. The private constructor forces
 * callers through that check. The content type comes from the file, and no cache duration is set.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using VelreRa.Storage;
 
namespace DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content
{
	public class FileWebResponseContent : IWebResponseContent
	{
		private readonly ICrossPlatformFile _file;
 
		public static async Task<FileWebResponseContent> CreateAsync(ICrossPlatformFile file)
		{
			if (file == null || await file.ExistsAsync() == false)
				return null;
 
			ICrossPlatformFile ClearFileForNullable = file;
			long fileLength = await file.GetSizeAsync();
			return new FileWebResponseContent(ClearFileForNullable, fileLength);
		}
 
		private FileWebResponseContent(ICrossPlatformFile file, long length)
		{
			_file = file;
			Length = length;
		}
 
		public ContentType ContentType
		{
			get
			{
				return _file.ContentType;
			}
		}
 
		public long? Length { get; }
		

		public TimeSpan? CacheDuration
		{
			get
			{
				return null;
			}
		}
 
		public async Task WriteAsync(IWebResponseStream responseStream)
		{
			// A new file stream is opened on each write and disposed once the copy finishes.
			using(Stream fileStream = await _file.ReadStreamAsync())
				await responseStream.CopyToAsync(fileStream);
		}
 
		public void Dispose()
		{
		}
	}
}
