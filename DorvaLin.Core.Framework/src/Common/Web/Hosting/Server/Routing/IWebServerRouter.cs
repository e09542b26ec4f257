/*
 * Declares a router that turns a relative path or relative URI into an absolute URI. It also
 * answers a request asynchronously for the path relevant to it.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing
{
	public interface IWebServerRouter
	{
		Uri ComposeAbsoluteUri(WebPath relativePath);
        Uri ComposeAbsoluteUri(Uri relativeUri);
        Task<IWebResponse> HandleRequestAsync(IWebRequest request, WebPath relevantPath);
	}
}
