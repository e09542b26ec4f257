/*
 * Exposes one data object, held by a context item, to web app interop callers. Callers can read
 * its metadata, read and update its fields, and bind callbacks to field changes. Field wrappers
 * are created on demand by the data factory and cached in _fields. Bindings keep one interop event
 * per field name in _fieldEvents and hook OnFieldValueChanged onto the data object's field
 * ValueChanged events, which triggers that event with the cached field. When the context item's
 * data object is replaced, handlers move from the previous object to the new one, the cache is
 * cleared and invalidation is triggered; Unload tears all of this down before the base unload.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.WebApp.Data;
using DorvaLin.Core.Framework.WebApp.Interop;
using DorvaLin.Core.Framework.WebApp.Interop.Callbacks;
using DorvaLin.Core.Framework.WebApp.Interop.Events;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.WebApp.Context.Items
{
    public class WebAppDataObjectContextItem : WebAppContextItem<IContextItemWithDataObject>
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IWebAppDataFactory _webAppDataFactory;
        private readonly IWebAppInteropEventFactory _webAppInteropEventFactory;

        /// <summary>
        /// Field wrappers for the current data object, keyed by field name. They are dropped
        /// whenever the data object is replaced, so wrappers built over the previous object are
        /// never returned.
        /// </summary>
        private readonly IDictionary<FieldName, IWebAppField> _fields = new Dictionary<FieldName, IWebAppField>();
        /// <summary>
        /// One interop event per bound field name. Keys outlive data object replacement so bindings
        /// can be re-attached to the new object; the map is emptied only in Unload.
        /// </summary>
        private readonly IDictionary<FieldName, IWebAppInteropEvent<IWebAppField>> _fieldEvents = new Dictionary<FieldName, IWebAppInteropEvent<IWebAppField>>();

        public override WebAppContextItemType Type => WebAppContextItemType.DataObject;

        [WebAppInteropObjectProperty("objectTypeName")]
        public ObjectTypeName ObjectTypeName => ContextItem.ObjectType.Name;

        [WebAppInteropObjectProperty("id")]
        public GUID Gguid => ContextItem.Gguid;

        /// <summary>
        /// While this is false, GetField returns null, so field reads yield null and field updates
        /// do nothing.
        /// </summary>
        public override bool Valid => ContextItem.DataObject != null;

        internal WebAppDataObjectContextItem(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IWebAppDataFactory webAppDataFactory,
            IWebAppInteropEventFactory webAppInteropEventFactory,
            string name,
            IContextItemWithDataObject contextItem) : base(webAppInteropEventFactory, name, contextItem)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _webAppDataFactory = webAppDataFactory;
            _webAppInteropEventFactory = webAppInteropEventFactory;

            // Subscribing here makes replacement handling active from construction; Unload removes
            // the subscription again.
            RegisterToDataObjectReplaced();
        }

        #region Web App Accessors

        [WebAppInteropObjectMethod("getMetadata")]
        public Task<object> GetMetadataAsync()
        {
            // A missing definition resolves to the interop undefined value instead of a faulted
            // task.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ContextItem.ObjectType, out IObjectTypeDefinition objectTypeDefinition))
            {
                return Task.FromResult((object)WebAppInteropValues.Undefined);
            }

            return Task.FromResult((object)_webAppDataFactory.CreateObjectTypeMetaData(objectTypeDefinition));
        }

        [WebAppInteropObjectMethod("getField")]
        public Task<IWebAppField> GetFieldAsync(FieldName fieldName)
        {
            return Task.FromResult(GetField(fieldName));
        }

        [WebAppInteropObjectMethod("getFields")]
        public Task<IDictionary<FieldName, IWebAppField>> GetFieldsAsync(params FieldName[] fieldNames)
        {
            // Assigning through the indexer means a field name passed twice yields a single entry.
            // Each value is null when there is no data object.
            var fields = new Dictionary<FieldName, IWebAppField>();
            foreach (FieldName fieldName in fieldNames)
            {
                fields[fieldName] = GetField(fieldName);
            }

            return Task.FromResult((IDictionary<FieldName, IWebAppField>)fields);
        }

        [WebAppInteropObjectMethod("updateField")]
        public Task UpdateFieldAsync(JToken fieldJToken)
        {
            // The null-conditional chain turns a null token or a missing "fieldName" property into
            // null. That case is then reported as a faulted task, not a thrown exception.
            string fieldName = fieldJToken?["fieldName"]?.Value<string>();
            if (string.IsNullOrEmpty(fieldName))
            {
                return Task.FromException(new ArgumentException("Field name not specified."));
            }

            var coreDataObject = ContextItem.DataObject;
            // A missing data object passes this check; GetField then returns null and the ?. skips
            // the update.
            if (coreDataObject != null && !coreDataObject.IsEditingObject)
            {
                return Task.FromException(new ArgumentException("Field updates are not allowed for non-editing objects"));
            }

            // The whole token, including its fieldName property, is handed to the field wrapper.
            GetField((FieldName)fieldName)?.UpdateFromJson(fieldJToken);

            return Task.CompletedTask;
        }

        [WebAppInteropObjectMethod("updateFields")]
        public Task UpdateFieldsAsync(IDictionary<string, JToken> fieldUpdates)
        {
            var coreDataObject = ContextItem.DataObject;
            if (coreDataObject != null && !coreDataObject.IsEditingObject)
            {
                return Task.FromException(new ArgumentException("Field updates are not allowed for non-editing objects"));
            }

            // Entries with an empty key are skipped silently; the other values go to their field
            // wrappers unchanged.
            foreach (var fieldUpdate in fieldUpdates)
            {
                var fieldName = (FieldName)fieldUpdate.Key;
                if (!string.IsNullOrEmpty((string)fieldName))
                {
                    GetField(fieldName)?.UpdateFromJson(fieldUpdate.Value);
                }
            }

            return Task.CompletedTask;
        }

        private IWebAppField GetField(FieldName fieldName)
        {
            var coreDataObject = ContextItem.DataObject;
            if (coreDataObject == null)
            {
                return null;
            }

            // The first access creates the wrapper through the factory. Later calls return the
            // same instance until ClearFields runs.
            if (!_fields.TryGetValue(fieldName, out IWebAppField webAppField))
            {
                webAppField = _webAppDataFactory.CreateBackendField(coreDataObject, fieldName);
                _fields[fieldName] = webAppField;
            }

            return webAppField;
        }

        private void ClearFields()
        {
            _fields.Clear();
        }

        [WebAppInteropObjectMethod("bindField")]
        public IWebAppInteropEventRegistration BindField(FieldName fieldName, WebAppInteropCallback callback)
        {
            // The event is created even without a data object, so a later replacement lets
            // RegisterToBoundFieldChangeEvents attach this field.
            if (!_fieldEvents.TryGetValue(fieldName, out IWebAppInteropEvent<IWebAppField> fieldEvent))
            {
                fieldEvent = _webAppInteropEventFactory.Create<IWebAppField>();
                _fieldEvents[fieldName] = fieldEvent;
            }

            var coreDataObject = ContextItem.DataObject;
            if (coreDataObject != null)
            {
                // Detaches first so binding the same field twice keeps a single handler and a
                // change triggers the event once.
                coreDataObject[fieldName].ValueChanged -= OnFieldValueChanged;
                coreDataObject[fieldName].ValueChanged += OnFieldValueChanged;
            }

            // The callback is registered before the immediate invocation below, and the
            // registration is returned so the caller can manage it.
            var eventRegistration = fieldEvent.RegisterCallback(callback);

            IWebAppField webAppField = GetField(fieldName);
            if (webAppField != null)
            {
                // Calls the callback once right away with the current field, so the caller has a
                // value without waiting for a change. This is skipped when there is no data
                // object.
                callback.Invoke(webAppField);
            }

            return eventRegistration;
        }

        private void OnFieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // Ignores changes for field names that have no bound event.
            if (!_fieldEvents.TryGetValue(eventArgs.FieldName, out IWebAppInteropEvent<IWebAppField> fieldEvent))
            {
                return;
            }

            // After a replacement has cleared the cache, GetField builds a fresh wrapper here for
            // the new object.
            fieldEvent.Trigger(GetField(eventArgs.FieldName));
        }

        private void RegisterToBoundFieldChangeEvents(ICoreDataObject coreDataObject)
        {
            if (coreDataObject == null)
            {
                return;
            }

            // Re-attaches the handler for every field name bound so far. BindField detaches before
            // attaching, so a later bind of the same name does not double it.
            foreach (FieldName fieldName in _fieldEvents.Keys)
            {
                coreDataObject[fieldName].ValueChanged += OnFieldValueChanged;
            }
        }

        private void UnregisterFromBoundFieldChangeEvents(ICoreDataObject coreDataObject)
        {
            if (coreDataObject == null)
            {
                return;
            }

            foreach (FieldName fieldName in _fieldEvents.Keys)
            {
                coreDataObject[fieldName].ValueChanged -= OnFieldValueChanged;
            }
        }

        private void ClearFieldEvents()
        {
            foreach (IWebAppInteropEvent<IWebAppField> fieldEvent in _fieldEvents.Values)
            {
                fieldEvent.Unload();
            }

            _fieldEvents.Clear();
        }

        #endregion

        protected void RegisterToDataObjectReplaced()
        {
            if (ContextItem is IContextItemWithReplaceableDataObject replaceableDataObject)
            {
                replaceableDataObject.DataObjectReplaced += OnDataObjectReplaced;
            }
        }

        protected void UnregisterFromDataObjectReplacedEvent()
        {
            if (ContextItem is IContextItemWithReplaceableDataObject replaceableDataObject)
            {
                replaceableDataObject.DataObjectReplaced -= OnDataObjectReplaced;
            }
        }

        private void OnDataObjectReplaced(IContextItemWithDataObject contextItem, DataObjectReplacedEventArgs eventArgs)
        {
            // Order matters: detach from the previous object, drop its wrappers, then attach to
            // the new object. Either object may be null; the helpers return early on null.
            UnregisterFromBoundFieldChangeEvents(eventArgs.PreviousObject);
            ClearFields();
            RegisterToBoundFieldChangeEvents(contextItem.DataObject);

            // Lets listeners of the base item know its content changed after the swap.
            TriggerInvalidated();
        }

        public override void Unload()
        {
            UnregisterFromDataObjectReplacedEvent();
            // Must run before ClearFieldEvents, because the unregister loop walks _fieldEvents
            // keys. Clearing first would leave handlers attached to the data object.
            UnregisterFromBoundFieldChangeEvents(ContextItem.DataObject);
            ClearFields();
            // Unloads each bound field event, then empties the map.
            ClearFieldEvents();

            base.Unload();
        }
    }
}
