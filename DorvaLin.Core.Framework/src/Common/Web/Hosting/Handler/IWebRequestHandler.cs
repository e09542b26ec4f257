/*
 * Handles one web request asynchronously, given the request and a relevant WebPath, returning an
 * IWebResponse.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Handler
{
    public interface IWebRequestHandler
    {
        Task<IWebResponse> HandleAsync(IWebRequest request, WebPath relevantPath);
    }
}
