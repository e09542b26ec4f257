/*
 * Declares a separate exception type built the same way, so callers can catch it apart from other
 * failures.
 */
namespace DorvaLin.Core.Framework.Common.Web.Interop.Bridge
{
    public class WebViewWebInvocationException : System.Exception
    {
        public WebViewWebInvocationException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing exception available as InnerException.
        /// </summary>
        public WebViewWebInvocationException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }
}
