/*
 * Converts values both ways between the Jint script engine and .NET. FromScriptValue maps
 * primitives directly and sends objects through a fixed order of checks: arrays, wrapped
 * ScriptObjectBase instances, dates, BigNumber objects, serialized-object envelopes, iterables,
 * thenables and plain objects. Anything else is kept as an UnknownObjectValue. ToScriptValue does
 * the reverse by type tests, recursing into collections and dictionaries and reusing cached
 * wrappers from the supplied IScriptObjectInstanceCache. Promises and tasks are bridged through
 * TaskCompletionInstance and a script-side __Internal object. Serializable objects round-trip only
 * for types first sent to script by SerializeScriptObject, which records them in a shared static
 * type cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using VelreRa.Logging;
using Jint;
using Jint.Native;
using Jint.Native.Array;
using Jint.Native.Object;
using Jint.Runtime;
using Jint.Runtime.Descriptors;
using Jint.Runtime.Interop;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Caching;
using DorvaLin.Core.Framework.Scripting.Interop;
using static DorvaLin.Core.Framework.Scripting.Interop.ScriptValues;

namespace DorvaLin.Scripting
{
    /// <summary>
    /// Handles conversion between <see cref="JsValue"/> and .NET types.
    /// </summary>
    public static class ScriptValueBoxer
    {
        #region Private classification

        private const string SERIALIZABLE_MARKER_KEY = "_isScriptSerializableObject";
        private const string SERIALIZABLE_TYPE_KEY = "type";
        private const string SERIALIZABLE_VALUES_KEY = "values";

        #endregion

        #region Private

        private static readonly ILogger Logger = LogManager.Get("ScriptValueBoxer");

        /// <summary>
        /// Caches requested types which are deserialized.
        /// </summary>
        private static readonly IDictionary<string, Type> SerializableObjectTypeCache = 
            new Dictionary<string, Type>();

        #endregion

        #region Conversion

        /// <summary>
        /// Converts <see cref="JavaScriptException"/> to <see cref="ScriptException"/>.
        /// </summary>
        public static ScriptException FromScriptException(JavaScriptException exception)
        {
            // An error value that is absent or primitive carries no extra data, so the plain
            // ScriptException wrapper is used.
            if (exception.Error == null || !exception.Error.IsObject())
                return new ScriptException(exception);

            // A script error object may carry a localizedMessage property; a missing or non-string
            // value falls back to the plain wrapper below.
            var localizedMessage = exception.Error.AsObject().GetProperty("localizedMessage").Value;
            if (localizedMessage == null || !localizedMessage.IsString())
                return new ScriptException(exception);

            return new ScriptLocalizedException(exception.Message, localizedMessage.AsString(), exception);
        }

        /// <summary>
        /// Converts <see cref="JsValue"/> to .NET representation.
        /// </summary>
        public static object FromScriptValue(Engine engine, JsValue scriptValue)
        {
            // Primitives map directly; numbers always come back as double, so a script 3 arrives
            // as 3.0, not as an int.
            switch (scriptValue.Type)
            {
                // Both null and None become .NET null, while undefined keeps a distinct sentinel
                // so that ToScriptValue can map it back to JsValue.Undefined.
                case Types.None:
                case Types.Null:
                    return null;


                case Types.Undefined:
                    return ScriptValues.Undefined;

                case Types.Boolean:
                    return scriptValue.AsBoolean();

                case Types.String:
                    return scriptValue.AsString();

                case Types.Number:
                    return scriptValue.AsNumber();

                case Types.Object:
                    return FromScriptObject(engine, scriptValue);

                default:
                    return null;
            }
        }

        private static object FromScriptObject(Engine engine, JsValue scriptValue)
        {
            // Arrays are tested first; the iterable check further down would also match them, but
            // it runs a script call for every value.
            if (scriptValue.IsArray())
                return FromScriptArray(engine, scriptValue);

            // Wrappers created by ScriptObjectToScriptValue unwrap to their original
            // ScriptObjectBase, so .NET identity survives a round trip.
            var scriptObject = scriptValue.AsObject() as ScriptObjectInstance;
            if (scriptObject != null)
                return scriptObject.ScriptObject;

            if (scriptValue.IsDate())
                return FromDateTime(scriptValue);

            var prototype = scriptValue.AsObject().Prototype;
            if (prototype != null)
            {
                // BigNumber objects are recognised by a marker property on their prototype, either
                // isBigNumber or _isBigNumber.
                if (prototype.HasProperty("isBigNumber") || prototype.HasProperty("_isBigNumber"))
                {
                    return FromBigNumber(scriptValue);
                }
            }

            // Envelopes built by SerializeScriptObject carry this marker key.
            if (scriptValue.AsObject().HasProperty(SERIALIZABLE_MARKER_KEY))
            {
                return DeserializeScriptObject(scriptValue);
            }

            if (IsIterable(engine, scriptValue))
            {
                return FromIterable(engine, scriptValue);
            }

            // Any object whose then property is neither null nor undefined counts as a promise.
            // Because this check precedes the plain-object case, an object literal with a then
            // member becomes a Task, not a DictionaryValue.
            if (IsPromise(scriptValue))
            {
                return FromPromise(engine, scriptValue);
            }

            // Only objects whose prototype class is Object become dictionaries; everything else is
            // wrapped as an UnknownObjectValue, which ToScriptValue hands back unchanged.
            if (scriptValue.AsObject()?.Prototype?.Class == "Object")
            {
                return FromScriptDictionary(engine, scriptValue);
            }

            return new UnknownObjectValue(scriptValue);
        }

        private static object FromScriptArray(Engine engine, JsValue scriptValue)
        {
            var arrayInstance = scriptValue.AsArray();
            // The length property fixes the result size. Indices for which HasProperty is false
            // stay null, so [1,,3] gives {1.0, null, 3.0}.
            var count = (int) arrayInstance.Get("length").AsNumber();

            var values = new object[count];
            for (var i = 0; i < count; i++)
            {
                var key = i.ToString();
                if (arrayInstance.HasProperty(key))
                {
                    values[i] = FromScriptValue(engine, arrayInstance.Get(key));
                }
            }
            return values;
        }

        private static object FromDateTime(JsValue scriptValue)
        {
            try
            {
                // The date is converted to local time. If the conversion throws a
                // JavaScriptException, DateValue.Invalid is returned instead; ToDate maps that
                // back to new Date(NaN).
                var value = scriptValue.AsDate().ToDateTime();
                return new DateValue(value.ToLocalTime());
            }
            catch (JavaScriptException)
            {
                return DateValue.Invalid;
            }
        }

        private static object FromBigNumber(JsValue scriptValue)
        {
            // The object's string form is parsed with invariant culture. NumberStyles.Any accepts
            // exponents, so 1e+3 becomes 1000m; text outside decimal's range, or text that cannot
            // be parsed, yields null.
            var text = scriptValue.ToString();
            if (!decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out var value))
                return null;

            return new BigNumberValue(value);
        }

        private static object DeserializeScriptObject(JsValue scriptValue)
        {
            if (!scriptValue.IsObject())
                return null;

            var objectInstance = scriptValue.AsObject();
            // Only type names recorded earlier by SerializeScriptObject resolve; an empty or
            // unknown name returns null.
            var typeName = objectInstance.GetProperty(SERIALIZABLE_TYPE_KEY)?.Value.AsString();
            if (string.IsNullOrEmpty(typeName) || !SerializableObjectTypeCache.TryGetValue(typeName, out var type))
                return null;

            var valuesObject = objectInstance.GetProperty(SERIALIZABLE_VALUES_KEY)?.Value.AsObject();
            // A missing values object deserializes as an empty set of values.
            var properties = valuesObject?.GetOwnProperties() ?? Enumerable.Empty<KeyValuePair<string, PropertyDescriptor>>();

            var values = new Dictionary<string, string>();
            foreach (var pair in properties)
            {
                // Each value is read with AsString, so the envelope's values object is expected to
                // hold strings.
                values[pair.Key] = pair.Value.Value.AsString();
            }

            return ScriptSerializableObject.Create(type, values);
        }

        /// <summary>
        /// Checks whether the specified value is an iterable object, i.e. it has <c>Symbol.iterator</c>.
        /// </summary>
        private static bool IsIterable(Engine engine, JsValue scriptValue)
        {
            // The test runs in script so that the engine resolves Symbol.iterator; the helper
            // function is compiled anew on each call.
            return engine.Execute("(function(value){return value[Symbol.iterator] !== undefined;})")
                .GetCompletionValue()
                .Invoke(scriptValue)
                .AsBoolean();
        }

        /// <summary>
        /// Converts the specified iterable value to an array.
        /// </summary>
        private static object FromIterable(Engine engine, JsValue scriptValue)
        {
            // The iterator is drained in script into a plain array, and FromScriptArray then
            // converts it element by element.
            var arrayValue = engine.Execute(@"
                (function(value) {
                    var iterFunc = value[Symbol.iterator];
                    if (!iterFunc)
                        return null;

                    var iter = iterFunc.call(value), array = [], current = iter.next();
                    while (!current.done) {
                        array.push(current.value);
                        current = iter.next();
                    }
                    return array;
                })
            ").GetCompletionValue().Invoke(scriptValue);

            // The script returns null when the object has no iterator function.
            if (arrayValue.IsNull() || arrayValue.IsUndefined())
                return null;

            return FromScriptArray(engine, arrayValue);
        }

        private static bool IsPromise(JsValue scriptValue)
        {
            var thenFunction = scriptValue.AsObject().Get("then");
            return !thenFunction.IsNull() && !thenFunction.IsUndefined();
        }

        /// <summary>
        /// Returns a <see cref="Task{TResult}"/> of type <see cref="object"/>.
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="scriptValue">Promise object.</param>
        private static object FromPromise(Engine engine, JsValue scriptValue)
        {
            // The returned Task<object> completes only when script calls setResult or setError on
            // this instance. awaitPromise receives the promise and this instance as its two
            // arguments.
            var taskCompletion = new TaskCompletionInstance(engine);

            engine.Global.Get("__Internal").AsObject().Get("awaitPromise")
                .Invoke(scriptValue, taskCompletion);

            return taskCompletion.GetResultAsync();
        }

        private static object FromScriptDictionary(Engine engine, JsValue scriptValue)
        {
            if (!scriptValue.IsObject())
                return null;

            var objectInstance = scriptValue.AsObject();
            if (objectInstance.Prototype.Class != "Object")
                return null;

            var properties = new Dictionary<string, object>();
            foreach (var pair in objectInstance.GetOwnProperties())
            {
                // Values convert recursively, so nested arrays and plain objects become object[]
                // and DictionaryValue in turn.
                properties[pair.Key] = FromScriptValue(engine, pair.Value.Value);
            }
            return new DictionaryValue(properties);
        }

        /// <summary>
        /// Converts .NET representation to <see cref="JsValue"/>.
        /// </summary>
        /// <param name="engine">The script engine.</param>
        /// <param name="value">The .NET value to convert.</param>
        /// <param name="objectInstanceCache"></param>
        /// <returns>The <see cref="JsValue"/> representation.</returns>
        [SuppressMessage("ReSharper", "CyclomaticComplexity")]
        public static JsValue ToScriptValue(Engine engine, object value, IScriptObjectInstanceCache objectInstanceCache)
        {
            if (value == null)
                return JsValue.Null;

            // Script objects are checked before JsValue so that wrappers come from the cache,
            // keeping one script instance per .NET object.
            if (value is ScriptObjectBase scriptObjectBase)
                return ScriptObjectToScriptValue(engine, scriptObjectBase, objectInstanceCache);

            if (value is JsValue jsValue)
                return jsValue;

            // This is a reference comparison against the sentinel that FromScriptValue produces
            // for undefined.
            if (value == ScriptValues.Undefined)
                return JsValue.Undefined;

            // Strings must be handled before the IEnumerable fallback below, or they would become
            // arrays of characters.
            if (value is string stringValue)
                return new JsValue(stringValue);

            if (value is bool boolValue)
                return new JsValue(boolValue);

            // Integers widen to double, the only script number type. A long above 2^53 loses
            // precision: 9007199254740993 becomes 9007199254740992.
            if (value is int intValue)
                return new JsValue((double)intValue);

            if (value is long longValue)
                return new JsValue((double)longValue);

            if (value is double doubleValue)
                return new JsValue(doubleValue);

            if (value is LorleRix.DomainEntity.GUID guidValue)
                return new JsValue(guidValue.ToString());

            if (value is BigNumberValue bigNumberValue)
            {
                return ToBigNumber(engine, bigNumberValue);
            }

            // An unknown object hands back the JsValue it wrapped.
            if (value is UnknownObjectValue unknownValue)
            {
                return unknownValue.InternalObject as JsValue;
            }

            // A decimal goes to a script BigNumber rather than a double, so its digits are not
            // rounded.
            if (value is decimal decimalValue)
            {
                return ToBigNumber(engine, decimalValue);
            }

            if (value is DateTime dateTime)
            {
                return ToDate(engine, dateTime);
            }

            if (value is DateValue dateValue)
            {
                return ToDate(engine, dateValue);
            }

            if (value is ScriptSerializableObject serializableObject)
            {
                return SerializeScriptObject(engine, serializableObject);
            }

            if (value is Task task)
            {
                return ToPromise(engine, task, objectInstanceCache);
            }

            // DictionaryValue is matched before the IEnumerable test so that it becomes a script
            // object, not an array of pairs.
            if (value is DictionaryValue dictionaryValue)
                return DictionaryToScriptValue(engine, dictionaryValue, objectInstanceCache);

            var type = value.GetType();
            var typeInfo = type.GetTypeInfo();
            // Only Dictionary<string, T> itself qualifies. Other dictionary types, or dictionaries
            // with non-string keys, fall through to the IEnumerable case and become arrays.
            if (typeInfo.IsGenericType && 
                type.GetGenericTypeDefinition() == typeof(Dictionary<,>) && 
                type.GenericTypeArguments[0] == typeof(string))
            {
                return DictionaryToScriptValue(engine, GetDictionaryValues((IDictionary)value), objectInstanceCache);
            }

            if (typeof(IEnumerable).GetTypeInfo().IsAssignableFrom(typeInfo))
            {
                if (value is IEnumerable enumerable)
                    return ToScriptArray(engine, enumerable, objectInstanceCache);
            }

            // Values of any other type become null.
            return JsValue.Null;
        }

        private static JsValue ScriptObjectToScriptValue(Engine engine, ScriptObjectBase value, IScriptObjectInstanceCache objectInstanceCache)
        {
            // A cached entry is reused only if it is a ScriptObjectInstance; otherwise a new
            // wrapper is created and registered through CacheObjectInstance.
            if (objectInstanceCache.TryGetCachedObjectInstance(value, out var cachedObjectInstance) && 
                cachedObjectInstance is ScriptObjectInstance objectInstance)
            {
                return objectInstance;
            }

            var scriptObject = new ScriptObjectInstance(engine, value, objectInstanceCache);
            objectInstanceCache.CacheObjectInstance(scriptObject);
            return scriptObject;
        }

        /// <summary>
        /// Convert value to BigNumber JsValue.
        /// </summary>
        private static JsValue ToBigNumber(Engine engine, BigNumberValue bigNumber)
        {
            return ToBigNumber(engine, bigNumber.Value);
        }

        /// <summary>
        /// Convert value to BigNumber JsValue.
        /// </summary>
        private static JsValue ToBigNumber(Engine engine, decimal value)
        {
            // Invariant culture keeps '.' as the separator, so 1234.5m becomes new
            // BigNumber('1234.5'); script must define a global BigNumber.
            var text = value.ToString(CultureInfo.InvariantCulture);
            return engine.Execute($@"new BigNumber('{text}')").GetCompletionValue();
        }

        /// <summary>
        /// Convert valid date value to date JsValue.
        /// </summary>
        private static JsValue ToDate(Engine engine, DateValue dateValue)
        {
            // An invalid date becomes a script Date holding NaN, the counterpart of
            // DateValue.Invalid in FromDateTime.
            if (!dateValue.Valid)
                return engine.Execute($@"new Date(NaN)").GetCompletionValue();

            return ToDate(engine, dateValue.Value);
        }

        /// <summary>
        /// Convert date to date JsValue.
        /// </summary>
        private static JsValue ToDate(Engine engine, DateTime dateTime)
        {
            return JsValue.FromObject(engine, dateTime);
        }

        private static JsValue ToScriptArray(Engine engine, IEnumerable values, IScriptObjectInstanceCache objectInstanceCache)
        {
            // Elements are written as properties named 0, 1, 2 and so on, in enumeration order;
            // each value converts recursively with the same cache.
            var arrayValue = engine.Execute(@"[]").GetCompletionValue();

            var index = 0;

            foreach (var value in values)
            {
                arrayValue.AsArray().Put(index.ToString(), ToScriptValue(engine, value, objectInstanceCache), false);
                index++;
            }

            return arrayValue;
        }

        private static JsValue DictionaryToScriptValue(Engine engine, IEnumerable<KeyValuePair<string, object>> values, IScriptObjectInstanceCache objectInstanceCache)
        {
            var arrayValue = new ObjectInstance(engine);

            foreach (var pair in values)
            {
                var valueJs = ToScriptValue(engine, pair.Value, objectInstanceCache);

                // The three false flags make each property non-writable, non-enumerable and
                // non-configurable.
                arrayValue.FastAddProperty(pair.Key, valueJs, false, false, false);
            }

            return arrayValue;
        }

        private static IEnumerable<KeyValuePair<string, object>> GetDictionaryValues(IDictionary dictionary)
        {
            foreach (var key in dictionary.Keys)
            {
                // The cast holds because the only caller passes a Dictionary whose key type is
                // string; pairs are produced lazily.
                yield return new KeyValuePair<string, object>((string)key, dictionary[key]);
            }
        }

        /// <summary>
        /// Converts serializable .NET object to <see cref="JsValue"/>.
        /// </summary>
        private static JsValue SerializeScriptObject(Engine engine, ScriptSerializableObject serializableObject)
        {
            var typeName = serializableObject.GetType().FullName;
            var serializedValues = serializableObject.Serialize();

            // A type with no FullName is still serialized but is not recorded, so its envelope
            // later deserializes to null.
            if (!string.IsNullOrEmpty(typeName))
            {
                // Recording the type here is what lets DeserializeScriptObject resolve the name
                // later; the cache is static and shared by every engine.
                SerializableObjectTypeCache[typeName] = serializableObject.GetType();
            }

            var values = new ObjectInstance(engine);
            foreach (var pair in serializedValues)
            {
                values.FastAddProperty(pair.Key, pair.Value, false, false, false);
            }

            // The envelope has the shape { _isScriptSerializableObject: true, type: full type
            // name, values: {...} }, which FromScriptObject detects by the marker key.
            var objectInstance = new ObjectInstance(engine);
            objectInstance.FastAddProperty(SERIALIZABLE_MARKER_KEY, true, false, false, false);
            objectInstance.FastAddProperty(SERIALIZABLE_TYPE_KEY, typeName, false, false, false);
            objectInstance.FastAddProperty(SERIALIZABLE_VALUES_KEY, new JsValue(values), false, false, false);

            return new JsValue(objectInstance);
        }

        /// <summary>
        /// Converts <see cref="Task{T}"/> into Javascript promise.
        /// </summary>
        private static JsValue ToPromise(Engine engine, Task value, IScriptObjectInstanceCache objectInstanceCache)
        {
            if (value == null)
                return JsValue.Null;

            // A completed task skips the token round trip and resolves at once with its converted
            // result.
            if (value.Status == TaskStatus.RanToCompletion)
            {
                // Speed up conversion. Resolve already completed tasks
                return engine.Execute("(function(value){return Promise.resolve(value);})")
                    .GetCompletionValue()
                    .Invoke(GetTaskValue(engine, value, objectInstanceCache));
            }

            // For a pending task, createPromise returns an object whose promise is handed to
            // script. Its token later identifies that promise to resolvePromise or rejectPromise.
            var internalObject = engine.Global.Get("__Internal").AsObject();

            // Create javascript.
            var promise = internalObject
                .Get("createPromise")
                .Invoke()
                .AsObject();

            var token = promise.Get("token");

            value.ContinueOnSameContext(TaskContinuationOptions.OnlyOnRanToCompletion, task =>
            {
                try
                {
                    // Resolve promise
                    internalObject.Get("resolvePromise").Invoke(token, GetTaskValue(engine, task, objectInstanceCache));
                }
                catch (Exception ex)
                {
                    // Failures inside the continuation are logged here, because no caller observes
                    // the continuation.
                    Logger.Error("Resolved promise continuation failed", ex);
                }
            });

            // NotOnRanToCompletion covers both faulted and cancelled tasks. A cancelled task has
            // no Exception, so its promise is rejected with an empty string.
            value.ContinueOnSameContext(TaskContinuationOptions.NotOnRanToCompletion, task =>
            {
                // Get exception message.
                // Use inner exception message instead of aggregation exceptions.
                try
                {
                    var exceptionMessage = ToScriptValue(engine, GetExceptionMessage(task.Exception), objectInstanceCache);
                    internalObject.Get("rejectPromise").Invoke(token, exceptionMessage);
                }
                catch (Exception ex)
                {
                    Logger.Error("Rejected promise continuation failed", ex);
                }
            });

            return promise.Get("promise");
        }

        private static JsValue GetTaskValue(Engine engine, Task task, IScriptObjectInstanceCache objectInstanceCache)
        {
            // A non-generic Task, or one that did not run to completion, yields undefined; a
            // completed Task<T> yields its converted result.
            if (task.Status != TaskStatus.RanToCompletion || !task.GetType().GetTypeInfo().IsGenericType)
                return JsValue.Undefined;

            var value = task.GetResult();

            return ToScriptValue(engine, value, objectInstanceCache);
        }

        private static string GetExceptionMessage(Exception exception)
        {
            // An aggregate with exactly one inner exception reports that inner message. With
            // several inner exceptions, the aggregate's own message is used, and a null exception
            // gives an empty string.
            if (exception is AggregateException aggregateException && aggregateException.InnerExceptions.Count == 1)
                return aggregateException.InnerException.Message;

            return exception?.Message ?? string.Empty;
        }

        #endregion
    }
}
