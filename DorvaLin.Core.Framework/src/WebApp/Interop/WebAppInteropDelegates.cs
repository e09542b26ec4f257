/*
 * Delegates for making interop objects from host objects, and for resolving a script promise with
 * a JSON result or rejecting it with an error string.
 */
using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.Framework.WebApp.Interop {
    internal delegate WebAppInteropObject WebAppInteropObjectFactoryDelegate(object interactedObject);

    public delegate void WebAppInteropPromiseRejectDelegate(string error);

    public delegate void WebAppInteropPromiseResolveDelegate(JToken result);
}
