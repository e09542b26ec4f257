/*
 * Exposes a TaskCompletionSource to script as an object with setResult and setError functions, so
 * script code can complete the .NET task returned by GetResultAsync; ScriptValueBoxer.FromPromise
 * creates one per awaited promise.
 */
using System.Threading.Tasks;
using Jint;
using Jint.Native;
using Jint.Native.Object;
using Jint.Runtime;
using Jint.Runtime.Interop;

namespace DorvaLin.Scripting
{
    /// <summary>
    /// Represents a javascript object which represents a <see cref="TaskCompletionSource{TResult}"/>.
    /// </summary>
    public class TaskCompletionInstance : ObjectInstance
    {
        private readonly TaskCompletionSource<object> _taskCompletionSource;

        public TaskCompletionInstance(Engine engine) : base(engine)
        {
            _taskCompletionSource = new TaskCompletionSource<object>();

            FastAddProperty("setResult", 
                new ClrFunctionInstance(engine, SetResult), 
                false, false, false);

            FastAddProperty("setError",
                new ClrFunctionInstance(engine, SetError), 
                false, false, false);
        }

        /// <summary>
        /// Converts the first argument with FromScriptValue. TrySetResult means only the first call
        /// to either function settles the task, and later calls are ignored.
        /// </summary>
        public JsValue SetResult(JsValue thisObject, JsValue[] arguments)
        {
            // Try to set result value to task
            _taskCompletionSource.TrySetResult(ScriptValueBoxer.FromScriptValue(Engine, arguments.At(0)));
            return JsValue.Undefined;
        }

        /// <summary>
        /// Wraps the first argument as a JavaScriptException so that FromScriptException can pick
        /// up a localizedMessage property; the task then faults with the resulting ScriptException.
        /// </summary>
        public JsValue SetError(JsValue thisObject, JsValue[] arguments)
        {
            // Try to set exception to task
            var exception = ScriptValueBoxer.FromScriptException(new JavaScriptException(arguments.At(0)));
            _taskCompletionSource.TrySetException(exception);
            return JsValue.Undefined;
        }

        public Task<object> GetResultAsync()
        {
            return _taskCompletionSource.Task;
        }
    }
}
