/*
 * Declares the web bridge. It invokes a named method with an argument array, either with no result
 * or returning a typed value.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Web.Interop.Bridge
{
    public interface IWebViewWebBridge
    {
        Task InvokePostAsync(object[] argsArray, string nativeMethodName);
        Task<T> InvokeCallAsync<T>(object[] argsArray, string nativeMethodName);
    }
}
