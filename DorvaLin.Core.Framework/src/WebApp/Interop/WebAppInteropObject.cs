/*
 * Exposes a native object to the page through reflection. The properties and methods that carry
 * the web attributes are gathered once per runtime type into a shared Members table, and the
 * object is serialized as its id plus the lists of web names. A call arrives as a web name and a
 * JSON argument array. Invoke matches the tokens to the parameters, converts each token to its
 * parameter type, and unwraps reflection exceptions so that the thrown exception itself
 * propagates. Results go back through the owning WebAppInteropObjectCache, which records any event
 * registration a member returns on this object so it can later be unregistered by id or all at
 * once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.Framework.WebApp.Interop.Callbacks;
using DorvaLin.Core.Framework.WebApp.Interop.Events;

namespace DorvaLin.Core.Framework.WebApp.Interop
{
    /// <summary>
    /// A native object as the page sees it: its id, and the properties and methods marked with
    /// WebAppInteropObjectProperty and WebAppInteropObjectMethod under their web names. Arguments
    /// arrive as JSON and results leave as JSON; callbacks of the page arrive as callback values.
    /// </summary>
    internal class WebAppInteropObject
    {
        private const string KEY_ID = "id";
        private const string KEY_PROPERTIES = "properties";
        private const string KEY_METHODS = "methods";
        /// <summary>
        /// Read from a callback token handed in by the page, not from this object's own serialized
        /// form.
        /// </summary>
        private const string KEY_CALLBACK_ID = "id";

        /// <summary>
        /// Shared by every instance and thread, so the reflection scan runs once per runtime type
        /// rather than once per object.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, Members> MembersByType = new ConcurrentDictionary<Type, Members>();

        private readonly WebAppInteropObjectCache _cache;
        /// <summary>
        /// Guarded by locking the dictionary itself; ids come from _lastEventRegistrationId and are
        /// unique only within this object.
        /// </summary>
        private readonly Dictionary<int, IWebAppInteropEventRegistration> _eventRegistrations = new Dictionary<int, IWebAppInteropEventRegistration>();
        private int _lastEventRegistrationId;

        public WebAppInteropObject(int id, object interactedObject, WebAppInteropObjectCache cache)
        {
            Id = id;
            InteractedObject = interactedObject;
            _cache = cache;
        }

        public int Id { get; }

        public object InteractedObject { get; }

        /// <summary>
        /// Keyed by the runtime type, so members that a derived class marks are found even when the
        /// object was handed over under a base type.
        /// </summary>
        private Members ObjectMembers => MembersByType.GetOrAdd(InteractedObject.GetType(), type => new Members(type));

        public JToken Serialize()
        {
            var serialized = WebAppInteropValues.CreateSerializedValue(WebAppInteropValueType.InteropObject);
            serialized[KEY_ID] = Id;
            // Only the names are sent; the page then reads or calls a member by passing one of
            // these names back.
            serialized[KEY_PROPERTIES] = new JArray(ObjectMembers.Properties.Keys.Cast<object>().ToArray());
            serialized[KEY_METHODS] = new JArray(ObjectMembers.Methods.Keys.Cast<object>().ToArray());
            return serialized;
        }

        /// <summary>
        /// An unknown property is undefined for the page.
        /// </summary>
        public JToken GetPropertyValue(string propertyName)
        {
            // The null check comes first because Dictionary.TryGetValue throws on a null key.
            if (propertyName == null || !ObjectMembers.Properties.TryGetValue(propertyName, out var property))
            {
                return WebAppInteropValues.Undefined;
            }

            // Serialized with this object as owner, so an event registration returned by a getter
            // is tracked here.
            return _cache.SerializeValue(Unwrap(() => property.GetValue(InteractedObject)), this);
        }

        /// <summary>
        /// Calls a method and hands back its result; a method that works asynchronously must be
        /// called through InvokeAsyncMethod.
        /// </summary>
        public JToken InvokeMethod(string methodName, JArray arguments)
        {
            var result = Invoke(methodName, arguments);
            // The check runs on the returned value, so any Task or Task<T> is refused here,
            // because only InvokeAsyncMethod waits for one.
            if (result is Task)
            {
                throw new InvalidOperationException($"Method \"{methodName}\" works asynchronously.");
            }

            return _cache.SerializeValue(result, this);
        }

        /// <summary>
        /// Calls a method and reports its result, or its failure, once it has finished.
        /// </summary>
        public void InvokeAsyncMethod(string methodName, JArray arguments, WebAppInteropPromiseResolveDelegate resolveDelegate, WebAppInteropPromiseRejectDelegate rejectDelegate)
        {
            object result;
            try
            {
                // A failure in lookup, argument conversion or the synchronous part of the method
                // becomes a rejection carrying its message rather than a thrown exception.
                result = Invoke(methodName, arguments);
            }
            catch (Exception exception)
            {
                rejectDelegate(exception.Message);
                return;
            }

            // A result that is not a Task resolves at once, so plain methods can also be called
            // through this path.
            if (!(result is Task task))
            {
                resolveDelegate(_cache.SerializeValue(result, this));
                return;
            }

            // The continuation runs on the default scheduler, so resolveDelegate and
            // rejectDelegate are called on a pool thread, not on the caller's thread. Faulted is
            // checked before canceled, and GetBaseException reports the innermost cause instead of
            // the AggregateException wrapper.
            task.ContinueWith(completedTask =>
            {
                if (completedTask.IsFaulted)
                {
                    rejectDelegate(completedTask.Exception?.GetBaseException().Message);
                    return;
                }

                if (completedTask.IsCanceled)
                {
                    rejectDelegate("The operation was canceled.");
                    return;
                }

                // The task has completed by this point, so reading its Result does not block.
                resolveDelegate(_cache.SerializeValue(GetTaskResult(completedTask), this));
            }, TaskScheduler.Default);
        }

        public void UnregisterEventRegistration(int eventRegistrationId)
        {
            IWebAppInteropEventRegistration eventRegistration;
            lock (_eventRegistrations)
            {
                // An unknown or already removed id is ignored.
                if (!_eventRegistrations.TryGetValue(eventRegistrationId, out eventRegistration))
                {
                    return;
                }

                _eventRegistrations.Remove(eventRegistrationId);
            }

            // Unregister runs after the lock is released, so a registration's own code never runs
            // while the lock is held.
            eventRegistration.Unregister();
        }

        internal void AddEventRegistration(IWebAppInteropEventRegistration eventRegistration)
        {
            lock (_eventRegistrations)
            {
                // Ids start at 1 and increase for each registration on this object.
                eventRegistration.Id = ++_lastEventRegistrationId;
                _eventRegistrations[eventRegistration.Id] = eventRegistration;
            }
        }

        internal void UnregisterAllEventRegistrations()
        {
            List<IWebAppInteropEventRegistration> eventRegistrations;
            lock (_eventRegistrations)
            {
                // The list is copied and cleared under the lock; unregistering then happens
                // outside it, as in UnregisterEventRegistration.
                eventRegistrations = _eventRegistrations.Values.ToList();
                _eventRegistrations.Clear();
            }

            foreach (var eventRegistration in eventRegistrations)
            {
                eventRegistration.Unregister();
            }
        }

        /// <summary>
        /// Example: for M(int a, string b = "x", params int[] rest) with arguments [1, undefined,
        /// 3, 4], a is 1, b falls back to "x" because the token is the bridge's undefined value,
        /// and rest becomes {3, 4}. Tokens beyond the parameters are ignored when there is no
        /// params array.
        /// </summary>
        private object Invoke(string methodName, JArray arguments)
        {
            if (methodName == null || !ObjectMembers.Methods.TryGetValue(methodName, out var method))
            {
                throw new MissingMethodException($"The object has no method \"{methodName}\".");
            }

            var parameters = method.GetParameters();
            var values = new object[parameters.Length];
            // A null argument array counts as empty.
            var tokens = arguments?.ToList() ?? new List<JToken>();

            for (var i = 0; i < parameters.Length; i++)
            {
                var parameter = parameters[i];
                if (parameter.IsDefined(typeof(ParamArrayAttribute), false))
                {
                    var elementType = parameter.ParameterType.GetElementType();
                    var rest = tokens.Skip(i).ToList();
                    var array = Array.CreateInstance(elementType, rest.Count);
                    for (var j = 0; j < rest.Count; j++)
                    {
                        array.SetValue(ConvertArgument(rest[j], elementType), j);
                    }

                    values[i] = array;
                    // A params array is always the last parameter, so it takes every remaining
                    // token and ends the loop.
                    break;
                }

                if (i < tokens.Count && !WebAppInteropValues.IsSerializedValue(tokens[i], WebAppInteropValueType.Undefined))
                {
                    values[i] = ConvertArgument(tokens[i], parameter.ParameterType);
                }
                else if (parameter.IsOptional)
                {
                    // An optional parameter without a default value receives null.
                    values[i] = parameter.HasDefaultValue ? parameter.DefaultValue : null;
                }
                else
                {
                    // The count in the message includes optional parameters.
                    throw new ArgumentException($"Method \"{methodName}\" expects {parameters.Length} arguments, got {tokens.Count}.");
                }
            }

            return Unwrap(() => method.Invoke(InteractedObject, values));
        }

        private object ConvertArgument(JToken token, Type targetType)
        {
            // A JSON null or undefined becomes the default of a non-nullable value type (0 for
            // int) and null for any other type.
            if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
            {
                return targetType.IsValueType && Nullable.GetUnderlyingType(targetType) == null
                    ? Activator.CreateInstance(targetType)
                    : null;
            }

            if (typeof(JToken).IsAssignableFrom(targetType))
            {
                // A JToken parameter gets the token unchanged, or null when the token is of
                // another JToken kind, for example a JArray where a JObject is expected.
                return targetType.IsInstanceOfType(token) ? token : null;
            }

            if (targetType == typeof(WebAppInteropCallback))
            {
                if (!WebAppInteropValues.IsSerializedValue(token, WebAppInteropValueType.Callback))
                {
                    throw new ArgumentException("A callback was expected.");
                }

                // The id is read from the callback token. Pairing it with the cache's invoker
                // means that calling the callback serializes its arguments and forwards them to
                // the page.
                return new WebAppInteropCallback((int) token[KEY_CALLBACK_ID], _cache.CallbackInvoker);
            }

            // Only these exact interface types take this branch; a concrete dictionary type falls
            // through to ToObject.
            if (targetType == typeof(IDictionary<string, JToken>) && token is JObject dictionaryObject)
            {
                return dictionaryObject.Properties().ToDictionary(property => property.Name, property => property.Value);
            }

            if (targetType == typeof(IDictionary<string, object>) && token is JObject valuesObject)
            {
                return valuesObject.Properties().ToDictionary(property => property.Name, property => property.Value.ToObject<object>());
            }

            // Items are converted recursively, so an array of callbacks or of nested arrays is
            // handled item by item; [1, 2] for int[] gives {1, 2}.
            if (targetType.IsArray && token is JArray array)
            {
                var elementType = targetType.GetElementType();
                var result = Array.CreateInstance(elementType, array.Count);
                for (var i = 0; i < array.Count; i++)
                {
                    result.SetValue(ConvertArgument(array[i], elementType), i);
                }

                return result;
            }

            // Everything else goes through Json.NET's ordinary conversion, which throws when the
            // token does not fit the type.
            return token.ToObject(targetType);
        }

        private static object GetTaskResult(Task task)
        {
            var type = task.GetType();
            // A non-generic Task has no result and resolves with null.
            if (!type.IsGenericType)
            {
                return null;
            }

            var resultProperty = type.GetProperty(nameof(Task<object>.Result));
            var result = resultProperty?.GetValue(task);
            // Task<VoidTaskResult> stands for a task without a result.
            return result != null && result.GetType().Name == "VoidTaskResult" ? null : result;
        }

        /// <summary>
        /// Reflection wraps any exception that the called member throws in a
        /// TargetInvocationException. This helper rethrows the inner exception with its original
        /// stack trace instead, so rejection messages and callers see the real exception. The throw
        /// after Capture(...).Throw() is never reached.
        /// </summary>
        private static object Unwrap(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException exception) when (exception.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// The web members of a type, found on the type and on the interfaces it implements.
        /// </summary>
        private class Members
        {
            public Members(Type type)
            {
                // The type itself is scanned before its interfaces, and the first member found
                // under a web name wins. The class's own member therefore takes precedence over an
                // interface member with the same web name; among interfaces, whichever
                // GetInterfaces lists first wins.
                var types = new[] { type }.Concat(type.GetInterfaces()).ToList();
                // NonPublic includes private members, such as explicit interface implementations,
                // so these can also be exposed.
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

                foreach (var property in types.SelectMany(t => t.GetProperties(flags)))
                {
                    var attribute = property.GetCustomAttribute<WebAppInteropObjectPropertyAttribute>(true);
                    if (attribute != null && !Properties.ContainsKey(attribute.Name))
                    {
                        Properties[attribute.Name] = property;
                    }
                }

                foreach (var method in types.SelectMany(t => t.GetMethods(flags)))
                {
                    var attribute = method.GetCustomAttribute<WebAppInteropObjectMethodAttribute>(true);
                    if (attribute != null && !Methods.ContainsKey(attribute.Name))
                    {
                        Methods[attribute.Name] = method;
                    }
                }
            }

            public Dictionary<string, PropertyInfo> Properties { get; } = new Dictionary<string, PropertyInfo>();

            public Dictionary<string, MethodInfo> Methods { get; } = new Dictionary<string, MethodInfo>();
        }
    }
}
