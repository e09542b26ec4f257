/*
 * Signatures for calling back into script by callback id, with the arguments given as objects or
 * as a JSON array.
 */
using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.Framework.WebApp.Interop.Callbacks {
    public delegate void WebAppInteropCallbackInvoker(int callbackId, object[] arguments);

    public delegate void WebAppInteropSerializedCallbackInvoker(int callbackId, JArray arguments);
}
