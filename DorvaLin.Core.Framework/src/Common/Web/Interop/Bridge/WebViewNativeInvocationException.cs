/*
 * Declares an exception type that carries only a message, optionally wrapping the exception that
 * caused it.
 */
namespace DorvaLin.Core.Framework.Common.Web.Interop.Bridge
{
    public class WebViewNativeInvocationException : System.Exception
    {
        public WebViewNativeInvocationException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing exception available as InnerException.
        /// </summary>
        public WebViewNativeInvocationException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }
}
