/*
 * Wraps a CLR ScriptObjectBase as a JavaScript object inside a Jint engine. Construction installs
 * a getter for each declared property and a ScriptMethodInstance for each method. When the object
 * says so, it also adds iterator properties through script helpers on the global __Internal
 * object. Property reads, method arguments and return values cross between the two worlds through
 * ScriptValueBoxer, with the shared instance cache passed along for nested objects. Property
 * values can be kept in a per-instance cache that lives until ClearPropertyCache is called, and
 * names with no definition can fall back to the wrapped object's GetUndefinedPropertyValue.
 */
using System.Linq;
using Jint;
using Jint.Native;
using Jint.Native.Object;
using Jint.Runtime.Descriptors;
using Jint.Runtime.Interop;
using DorvaLin.Core.Framework.Scripting.Caching;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Core.Framework.Scripting.Interop.Iteration;

namespace DorvaLin.Scripting
{
    public class ScriptObjectInstance : ObjectInstance, IScriptObjectInstance
    {
        private readonly IScriptObjectInstanceCache _objectInstanceCache;
        public ScriptObjectBase ScriptObject { get; }
        private readonly ScriptPropertyCache<JsValue> _propertyCache = new ScriptPropertyCache<JsValue>();

        public ScriptObjectInstance(Engine engine, ScriptObjectBase scriptObject, IScriptObjectInstanceCache objectInstanceCache)
            : base(engine)
        {
            _objectInstanceCache = objectInstanceCache;
            ScriptObject = scriptObject;
            InitializeMembers();
        }

        private void InitializeMembers()
        {
            InitializeProperties();
            InitializeMethods();

            // Iteration setup calls into __Internal, so the global object must already hold
            // defineIteratorProperty and defineAsyncIteratorProperty, as needed, when such an
            // object is wrapped.
            if (ScriptObject.IsIterable)
                InitializeIteration();
            if (ScriptObject.IsAsyncIterable)
                InitializeAsyncIteration();
        }

        private void InitializeProperties()
        {
            foreach (var scriptObjectProperty in ScriptObject.GetProperties())
                InitializeProperty(scriptObjectProperty);
        }

        private void InitializeProperty(ScriptObjectProperty scriptObjectProperty)
        {
            // Only properties marked Cached are registered; all others are recomputed on every
            // read.
            if (scriptObjectProperty.Cached)
                _propertyCache.EnableCachingForProperty(scriptObjectProperty.Name);

            var getter = new GetterFunctionInstance(Engine, value => GetPropertyValue(scriptObjectProperty));
            // A getter-only property that is neither enumerable nor configurable, so scripts
            // cannot delete or redefine it.
            var propertyDescriptor = new PropertyDescriptor(getter, JsValue.Undefined, enumerable: false, configurable: false);
            FastSetProperty(scriptObjectProperty.Name, propertyDescriptor);
        }

        private JsValue GetPropertyValue(ScriptObjectProperty scriptObjectProperty)
        {
            JsValue propertyValue;
            if (_propertyCache.ShouldCacheProperty(scriptObjectProperty.Name))
            {
                // The first read of a cached property computes and stores its value; later reads
                // return the stored value until ClearPropertyCache runs, even if the CLR value has
                // changed.
                if (!_propertyCache.TryGetCachedPropertyValue(scriptObjectProperty.Name, out propertyValue))
                {
                    propertyValue = CalculatePropertyValue(scriptObjectProperty);
                    CacheProperty(scriptObjectProperty.Name, propertyValue);
                }
            }
            else
                propertyValue = CalculatePropertyValue(scriptObjectProperty);

            return propertyValue;
        }

        private JsValue CalculatePropertyValue(ScriptObjectProperty property)
        {
            var propertyValue = ScriptObject.GetPropertyValue(property);
            return ScriptValueBoxer.ToScriptValue(Engine, propertyValue, _objectInstanceCache);
        }

        private void CacheProperty(string propertyName, JsValue value)
        {
            _propertyCache.CachePropertyValue(propertyName, value);
        }

        /// <summary>
        /// Drops every cached value, both declared properties and cached undefined-property
        /// lookups, so the next read recomputes.
        /// </summary>
        public void ClearPropertyCache()
        {
            _propertyCache.Clear();
        }

        private void InitializeMethods()
        {
            foreach (var method in ScriptObject.GetMethods())
                InitializeMethod(method);
        }

        private void InitializeMethod(ScriptObjectMethod method)
        {
            var methodInstance = new ScriptMethodInstance(Engine, this, method);
            // Methods are data properties that are not writable, enumerable or configurable.
            FastAddProperty(method.Name, methodInstance, false, false, false);
        }

        internal JsValue InvokeMethod(ScriptObjectMethod method, JsValue[] scriptParameters)
        {
            // Each JavaScript argument is unboxed in order and the array is passed to the CLR
            // method; the result is boxed back, so a returned CLR object becomes a wrapped
            // instance via the cache.
            var parameters = scriptParameters.Select((arg, i) => ScriptValueBoxer.FromScriptValue(Engine, arg));
            var returnValue = ScriptObject.InvokeMethod(method, parameters.ToArray());

            return ScriptValueBoxer.ToScriptValue(Engine, returnValue, _objectInstanceCache);
        }

        public override JsValue Get(string propertyName)
        {
            var propertyValue = base.Get(propertyName);
            // The fallback runs only when the object declares undefined properties and the normal
            // lookup yields undefined; a declared property whose getter returns undefined takes
            // the same path.
            if (ScriptObject.HasUndefinedProperties && propertyValue != null && propertyValue.IsUndefined())
            {
                if (ScriptObject.HasCachedUndefinedProperties)
                {
                    // Cached fallback values go into the same cache as declared properties, keyed
                    // by name, and are looked up without checking ShouldCacheProperty.
                    if (!_propertyCache.TryGetCachedPropertyValue(propertyName, out propertyValue))
                    {
                        propertyValue = CalculateUndefinedPropertyValue(propertyName);
                        CacheProperty(propertyName, propertyValue);
                    }
                }
                else
                    propertyValue = CalculateUndefinedPropertyValue(propertyName);
            }

            return propertyValue;
        }

        private JsValue CalculateUndefinedPropertyValue(string propertyName)
        {
            var propertyValue = ScriptObject.GetUndefinedPropertyValue(propertyName);

            return ScriptValueBoxer.ToScriptValue(Engine, propertyValue, _objectInstanceCache);
        }

        private void InitializeIteration()
        {
            try
            {
                //Extensible needs to be true for defining the iterator property via defineProperty inside __Internal.defineIteratorProperty
                Extensible = true;
                // Asks the wrapped object for an iterator on each call and boxes it for the
                // engine.
                var iteratorFunctionInstance = new ClrFunctionInstance(Engine, (thisValue, parameters) =>
                {
                    var iterator = ScriptObject.GetIterator();
                    return ScriptValueBoxer.ToScriptValue(Engine, iterator, _objectInstanceCache);
                });

                Engine.Global.Get("__Internal").AsObject().Get("defineIteratorProperty").Invoke(this, iteratorFunctionInstance);
            }
            finally
            {
                // Runs even if the helper throws, so the object is left non-extensible and scripts
                // cannot add properties to it.
                Extensible = false;
            }
        }

        private void InitializeAsyncIteration()
        {
            try
            {
                //Extensible needs to be true for defining the iterator property via defineProperty inside __Internal.defineAsyncIteratorProperty
                Extensible = true;
                var iteratorFunctionInstance = new ClrFunctionInstance(Engine, (thisValue, parameters) =>
                {
                    var iterator = ScriptObject.GetAsyncIterator();
                    return ScriptValueBoxer.ToScriptValue(Engine, iterator, _objectInstanceCache);
                });

                Engine.Global.Get("__Internal").AsObject().Get("defineAsyncIteratorProperty").Invoke(this, iteratorFunctionInstance);            }
            finally
            {
                // Restored as in InitializeIteration, whether or not the helper succeeds.
                Extensible = false;
            }
        }
    }
}
