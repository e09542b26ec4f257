/*
 * Declares a disposable web view channel that adds a native bridge, a web bridge and a bridge
 * script.
 */
using System;
using DorvaLin.Core.Framework.Common.Web.Interop.Bridge;

namespace DorvaLin.Core.Framework.Common.Web.Interop
{
    public interface IBridgedWebViewChannel : IWebViewChannel, IDisposable
    {
        IWebViewNativeBridge NativeBridge { get; }
        IWebViewWebBridge WebBridge { get; }
        IWebViewBridgeScript BridgeScript { get; }
    }
}
