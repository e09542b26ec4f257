/*
 * Request handler that is also told when it is attached and when it is detached.
 */
namespace DorvaLin.Core.Framework.Common.Web.Hosting.Handler
{
    public interface IWebRequestHandlerWithAttachEvents : IWebRequestHandler
    {
        void OnAttached();

        void OnDetached();
    }
}
