/*
 * Declares the native bridge object, named by ObjectName. Posts return nothing and calls return a
 * string; both take a method name and JSON arguments.
 */
namespace DorvaLin.Core.Framework.Common.Web.Interop.Bridge
{
    public interface IWebViewNativeBridge
    {
        string ObjectName { get; }
        void HandlePost(string webMethodName, string argsJson);
        string HandleCall(string webMethodName, string argsJson);
    }
}
