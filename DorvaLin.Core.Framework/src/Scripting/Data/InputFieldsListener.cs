/*
 * Watches the data-object fields named as script inputs and raises InputFieldsChanged whenever one
 * of their values changes. It maps each context item name to its field names, and subscribes to
 * those fields on the data object the script data context currently holds. When the context
 * replaces a data object, the handlers move from the old object to the new one. OnUnload removes
 * every handler that is still attached.
 */
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Scripting.Data.Context;
using LorleRix.DomainEntity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Core.Framework.Scripting.Data
{
    public class InputFieldsListener : BaseViewModel
    {
        public event EventHandler InputFieldsChanged;

        private readonly IScriptContext _scriptContext;
        private readonly ScriptInputsProperty _scriptInputsProperty;

        public InputFieldsListener(IScriptContext scriptContext, ScriptInputsProperty scriptInputsProperty)
        {
            _scriptContext = scriptContext;
            _scriptInputsProperty = scriptInputsProperty;
            Register();
        }

        /// <summary>
        /// Runs once, from the constructor. Items the data context resolves to null are skipped
        /// here; their fields are subscribed later, when a replacement event supplies a real
        /// object.
        /// </summary>
        private void Register()
        {
            _scriptContext.DataContext.DataObjectReplaced += ScriptContextOnDataObjectReplaced;

            foreach (var inputField in _scriptInputsProperty.ContextItemFields)
            {
                var contextItemName = inputField.Key;
                var coreDataObject = ResolveDataObject(contextItemName);
                if (coreDataObject != null)
                {
                    var fieldNames = inputField.Value;
                    RegisterToFields(coreDataObject, fieldNames);
                }
            }
        }

        private void RegisterToFields(ICoreDataObject coreDataObject, IEnumerable<FieldName> fieldNames)
        {
            foreach (var fieldName in fieldNames)
            {
                // The indexer's result is used directly, so a listed field name that the object
                // can't resolve fails here rather than being skipped.
                coreDataObject[fieldName].ValueChanged += FieldValueChanged;
            }
        }

        /// <summary>
        /// Resolves the data objects the context holds now. Handlers on objects that were replaced
        /// earlier were already detached by the replacement handler, so they are not needed here.
        /// </summary>
        private void Unregister()
        {
            _scriptContext.DataContext.DataObjectReplaced -= ScriptContextOnDataObjectReplaced;

            foreach (var inputField in _scriptInputsProperty.ContextItemFields)
            {
                var contextItemName = inputField.Key;
                var coreDataObject = ResolveDataObject(contextItemName);
                if (coreDataObject == null)
                    continue;
                var fieldNames = inputField.Value;
                UnregisterFromFields(coreDataObject, fieldNames);
            }
        }

        private void UnregisterFromFields(ICoreDataObject coreDataObject, IEnumerable<FieldName> fieldNames)
        {
            foreach (var fieldName in fieldNames)
            {
                coreDataObject[fieldName].ValueChanged -= FieldValueChanged;
            }
        }

        private ICoreDataObject ResolveDataObject(string contextItemName)
        {
            return _scriptContext.DataContext[contextItemName];
        }


        /// <summary>
        /// Returns an empty sequence for names that are not script inputs. A replacement of such an
        /// item then changes no subscriptions but still raises the notification.
        /// </summary>
        private IEnumerable<FieldName> ResolveFieldNamesForContextItem(string contextItemName)
        {
            FieldName[] fieldNames;
            if (_scriptInputsProperty.ContextItemFields.TryGetValue(contextItemName, out fieldNames))
                return fieldNames;

            return Enumerable.Empty<FieldName>();
        }

        private void FieldValueChanged(object sender, ValueChangedEventArgs eventargs)
        {
            NotifyInputFieldsChanged();
        }

        private void ScriptContextOnDataObjectReplaced(IScriptDataContext scriptDataContext, ScriptCoreDataObjectReplacedEventArgs eventArgs)
        {
            // Materialized once because the same names are walked twice, first to unsubscribe and
            // then to subscribe. The old and new objects can each be null, for example when an
            // item is first set or when it is cleared.
            var fieldNamesForContextItem = ResolveFieldNamesForContextItem(eventArgs.ContextItemName).ToArray();
            if (eventArgs.PreviousCoreDataObject != null)
            {
                UnregisterFromFields(eventArgs.PreviousCoreDataObject, fieldNamesForContextItem);
            }
            if (eventArgs.NewCoreDataObject != null)
            {
                RegisterToFields(eventArgs.NewCoreDataObject, fieldNamesForContextItem);
            }

            // Raised even when no fields changed, because the inputs now come from a different
            // object and their values may differ.
            NotifyInputFieldsChanged();
        }

        private void NotifyInputFieldsChanged()
        {
            InputFieldsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handlers are detached before the base unload runs, so field changes can't raise
        /// InputFieldsChanged once this listener is unloaded.
        /// </summary>
        public override void OnUnload()
        {
            Unregister();
            base.OnUnload();
        }
    }
}
