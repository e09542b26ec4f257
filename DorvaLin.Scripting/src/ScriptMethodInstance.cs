/*
 * Exposes one CLR method of a wrapped script object as a callable JavaScript function.
 */
using Jint.Native;
using Jint.Native.Function;
using Jint.Native.Object;
using Jint.Runtime.Descriptors;
using Jint.Runtime.Environments;
using Jint;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Scripting
{
    public class ScriptMethodInstance : FunctionInstance
    {
        private readonly ScriptObjectInstance _thisObject;
        private readonly ScriptObjectMethod _method;

        public ScriptMethodInstance(Engine engine, ScriptObjectInstance thisObject, ScriptObjectMethod method)
            : base(engine, null, null, false)
        {
            _thisObject = thisObject;
            _method = method;
            // Using Function.prototype gives the object the usual function members such as call
            // and apply.
            Prototype = engine.Function.PrototypeObject;
        }

        public override JsValue Call(JsValue thisObject, JsValue[] arguments)
        {
            // The JavaScript this value is ignored and the call always goes to the captured
            // instance; with no instance the result is undefined.
            return _thisObject?.InvokeMethod(_method, arguments) ?? JsValue.Undefined;
        }
    }
}
