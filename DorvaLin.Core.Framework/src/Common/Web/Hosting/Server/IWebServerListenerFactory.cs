/*
 * Builds a listener around a delegate that takes request and response streams.
 */
namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server
{
    public interface IWebServerListenerFactory
    {
        IWebServerListener Create(WebServerHandleClientDelegate handleClientDelegate);
    }
}
