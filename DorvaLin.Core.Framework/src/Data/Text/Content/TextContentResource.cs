/*
 * Links a resource id to its storage file, and keeps an original filename alongside it, all fixed
 * at construction.
 */
using VelreRa.Storage;

namespace DorvaLin.Core.Framework.Data.Text.Content
{
	public class TextContentResource
	{
		public string Id { get; }
		public ICrossPlatformFile File { get; }
		public string OriginalFilename { get; }

		public TextContentResource(string id, ICrossPlatformFile file, string originalFilename)
		{
			Id = id;
			File = file;
			OriginalFilename = originalFilename;
		}
	}
}
