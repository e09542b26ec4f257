/*
 * Declares a bridge script by its file name and the request handler that serves it.
 */
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;

namespace DorvaLin.Core.Framework.Common.Web.Interop.Bridge
{
    public interface IWebViewBridgeScript
    {
        string Filename { get; }
        IWebRequestHandler RequestHandler { get; }
    }
}
