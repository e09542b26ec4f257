namespace DorvaLin.Core.Framework.Common.Web.Interop.Bridge
{
    /// <summary>
    /// Both ends of a web view bridge, native and web, together with the script the page loads
    /// to reach it.
    /// </summary>
    public interface IWebViewBridge : IWebViewNativeBridge, IWebViewWebBridge, IWebViewBridgeScript
    {
    }
}
