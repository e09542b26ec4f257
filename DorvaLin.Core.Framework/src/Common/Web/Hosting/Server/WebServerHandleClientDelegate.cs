/*
 * Declares the asynchronous callback given to a listener factory, which serves a client through
 * its request and response streams.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server
{
    public delegate Task WebServerHandleClientDelegate(IWebRequestStream requestStream, IWebResponseStream responseStream);
}
