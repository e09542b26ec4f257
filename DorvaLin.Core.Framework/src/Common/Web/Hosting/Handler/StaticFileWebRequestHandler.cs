/*
 * Serves one fixed file for every request, ignoring the request path.
 */
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Handler
{
	public class StaticFileWebRequestHandler :
		IWebRequestHandler
	{
		private readonly ICrossPlatformFile _file;

		public StaticFileWebRequestHandler(ICrossPlatformFile file)
		{
			_file = file;
		}

		public async Task<IWebResponse> HandleAsync(IWebRequest request, WebPath relevantPath)
		{
			var content = await FileWebResponseContent.CreateAsync(_file).ConfigureAwait(false);
			// Null content means the file could not be read, which is reported as 404.
			if (content != null)
			{
				return WebResponse.CreateSuccess(content, false);
			}
			return WebResponse.CreateNotFound();
		}
	}
}
