/*
 * Maps native objects to WebAppInteropObject instances in both directions. Lookup by instance
 * reference gives the same interop object and id each time the same instance comes back, and
 * lookup by id lets calls from the page find it. SerializeValue turns native values into JSON,
 * creating interop objects on first sight and passing an owner so that event registrations are
 * tracked by the object that returned them. Clear empties both maps and unregisters their events.
 * CallbackInvoker turns native callback arguments into JSON and hands them to the serialized
 * invoker.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.Framework.WebApp.Interop.Callbacks;
using DorvaLin.Core.Framework.WebApp.Interop.Events;

namespace DorvaLin.Core.Framework.WebApp.Interop
{
    /// <summary>
    /// The native objects handed to one page, each under an id of its own: the same object always
    /// gets the same interop object. Also turns native values into the JSON the page reads, and
    /// lets native code call the page's callbacks.
    /// </summary>
    internal class WebAppInteropObjectCache
    {
        private const string KEY_VALUES = "values";

        private readonly WebAppInteropSerializedCallbackInvoker _serializedCallbackInvoker;
        /// <summary>
        /// Reference equality gives two distinct instances separate ids even when they compare as
        /// equal.
        /// </summary>
        private readonly Dictionary<object, WebAppInteropObject> _objectsByInstance = new Dictionary<object, WebAppInteropObject>(ReferenceEqualityComparer.Instance);
        /// <summary>
        /// Both maps are guarded by the lock on _objectsByInstance, so they always change together.
        /// </summary>
        private readonly Dictionary<int, WebAppInteropObject> _objectsById = new Dictionary<int, WebAppInteropObject>();
        /// <summary>
        /// Clear does not reset this counter, so an id dropped by Clear is never reused.
        /// </summary>
        private int _lastId;

        public WebAppInteropObjectCache(WebAppInteropSerializedCallbackInvoker serializedCallbackInvoker)
        {
            _serializedCallbackInvoker = serializedCallbackInvoker;
            // Bound to this cache, so callbacks serialize their arguments with the objects known
            // here.
            CallbackInvoker = InvokeCallback;
        }

        /// <summary>
        /// Calls a page callback with native arguments, serialized as the page expects them.
        /// </summary>
        public WebAppInteropCallbackInvoker CallbackInvoker { get; }

        public WebAppInteropObject GetInteropObject(object interactedObject)
        {
            if (interactedObject == null)
            {
                return null;
            }

            lock (_objectsByInstance)
            {
                if (!_objectsByInstance.TryGetValue(interactedObject, out var interopObject))
                {
                    // The id is taken inside the lock, so two threads cannot give different
                    // objects the same id.
                    interopObject = new WebAppInteropObject(++_lastId, interactedObject, this);
                    _objectsByInstance[interactedObject] = interopObject;
                    _objectsById[interopObject.Id] = interopObject;
                }

                return interopObject;
            }
        }

        public bool TryGetInteropObjectById(int interopObjectId, out WebAppInteropObject interopObject)
        {
            lock (_objectsByInstance)
            {
                return _objectsById.TryGetValue(interopObjectId, out interopObject);
            }
        }

        /// <summary>
        /// Drops every interop object; their event registrations are unregistered.
        /// </summary>
        public void Clear()
        {
            List<WebAppInteropObject> interopObjects;
            lock (_objectsByInstance)
            {
                // Both maps are emptied under the lock; event registrations are unregistered
                // afterwards, outside it.
                interopObjects = _objectsById.Values.ToList();
                _objectsById.Clear();
                _objectsByInstance.Clear();
            }

            foreach (var interopObject in interopObjects)
            {
                interopObject.UnregisterAllEventRegistrations();
            }
        }

        /// <summary>
        /// Native objects for the page become interop objects, dictionaries and lists are
        /// serialized item by item, and plain values become JSON values.
        /// </summary>
        public JToken SerializeValue(object value, WebAppInteropObject owner)
        {
            // Case order decides the result. A serializable object that is also enumerable uses
            // Serialize; a string is checked before IEnumerable so it is not sent as an array of
            // characters; an IDictionary is checked before IEnumerable so it becomes a tagged
            // object rather than an array. The registration and member cases require an owner, and
            // without one those values fall through to the later cases.
            switch (value)
            {
                case null:
                    return WebAppInteropValues.Null;
                case JToken token:
                    return token;
                case IWebAppInteropEventRegistration eventRegistration when owner != null:
                    owner.AddEventRegistration(eventRegistration);
                    return eventRegistration.Serialize(owner.Id);
                case IWebAppInteropSerializableObjectMember objectMember when owner != null:
                    return objectMember.Serialize(owner.Id);
                case IWebAppInteropSerializable serializable:
                    return serializable.Serialize() ?? WebAppInteropValues.Null;
                case IWebAppAutoInteropObjectFromProperty objectFromProperty:
                    return SerializeValue(objectFromProperty.Object, owner);
                case IWebAppInteropObjectFromProperty interopObjectFromProperty:
                    return SerializeValue(interopObjectFromProperty.InteropObject, owner);
                case IWebAppAutoInteropObject autoInteropObject:
                    return GetInteropObject(autoInteropObject).Serialize();
                case string text:
                    return new JValue(text);
                case IDictionary dictionary:
                    var values = new JObject();
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        // A null key becomes an empty string, and keys with the same text keep the
                        // later value.
                        values[entry.Key?.ToString() ?? string.Empty] = SerializeValue(entry.Value, owner);
                    }

                    var serializedDictionary = WebAppInteropValues.CreateSerializedValue(WebAppInteropValueType.Dictionary);
                    serializedDictionary[KEY_VALUES] = values;
                    return serializedDictionary;
                case IEnumerable enumerable:
                    return new JArray(enumerable.Cast<object>().Select(item => SerializeValue(item, owner)));
                default:
                    // Numbers, booleans and other objects go through Json.NET's default
                    // serialization.
                    return JToken.FromObject(value);
            }
        }

        private void InvokeCallback(int callbackId, object[] arguments)
        {
            // Callback arguments have no owner, so event registrations among them are not tracked.
            // A null argument list sends an empty array, and with no serialized invoker nothing is
            // sent.
            var serializedArguments = new JArray((arguments ?? new object[0]).Select(argument => SerializeValue(argument, null)));
            _serializedCallbackInvoker?.Invoke(callbackId, serializedArguments);
        }
    }
}
