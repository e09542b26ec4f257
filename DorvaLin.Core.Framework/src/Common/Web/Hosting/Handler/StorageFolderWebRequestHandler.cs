/*
 * Serves files from a storage folder by supplying the folder operations that the generic base
 * handler calls: resolving a subfolder by name, checking existence, and turning a file name into
 * response content. CORS handling is passed through to the base.
 */
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Handler
{
	public class StorageFolderWebRequestHandler :
		FolderWebRequestHandlerBase<ICrossPlatformFolder>
	{
		public StorageFolderWebRequestHandler(ICrossPlatformFolder folder, bool allowCors = false) : base(folder, allowCors)
		{
		}

		protected override ICrossPlatformFolder GetSubFolder(ICrossPlatformFolder folder, string subFolderName)
		{
			return folder.GetSubFolder(subFolderName);
		}

		protected override async Task<bool> FolderExistsAsync(ICrossPlatformFolder folder)
		{
			return await folder.ExistsAsync().ConfigureAwait(false);
		}

		protected override async Task<IWebResponseContent> GetFileContentAsync(ICrossPlatformFolder folder, string filename)
		{
			// The file is fetched with a default content type, which is then replaced by one
			// derived from the file name's extension.
			var file = folder.GetFile(filename, default(ContentType));
			file.SetContentTypeByExtension();

			return await FileWebResponseContent.CreateAsync(file).ConfigureAwait(false);
		}
	}
}
