/*
 * Turns changes to a script's inputs into one Changed event. The constructor subscribes at once
 * and Dispose unsubscribes along the same paths, so every register step has an unregister twin
 * that must stay in step with it. What is watched depends on the inputs property: for the
 * per-context-item kind, ids are looked up by each item's name; for the global kind, the same ids
 * apply to every item; any other kind only watches items being added or removed. Field value
 * changes, permission changes, self-reported item changes and item add or remove all funnel into
 * NotifyInputsChanged.
 */
using System;
using System.Linq;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Scripting.Data.Context.Items;
using DorvaLin.Core.Framework.Scripting.Evaluators.Listeners;

namespace DorvaLin.Core.Framework.Scripting.Data
{
    public class ScriptInputsChangeListener : IScriptChangeListener, IDisposable
    {
        private readonly IScriptContext _scriptContext;
        /// <summary>
        /// Its runtime subtype picks the branch taken in Register, Unregister and TryGetInputIds.
        /// </summary>
        private readonly ScriptInputsProperty _scriptInputsProperty;

        /// <summary>
        /// Raised with this listener as sender and empty args, so a handler cannot tell which input
        /// changed.
        /// </summary>
        public event EventHandler Changed;

        public ScriptInputsChangeListener(IScriptContext scriptContext, ScriptInputsProperty scriptInputsProperty)
        {
            _scriptContext = scriptContext;
            _scriptInputsProperty = scriptInputsProperty;

            // Subscriptions start here, so the listener must be disposed to detach its handlers
            // from the context and the data objects.
            Register();
        }

        private void Register()
        {
            // Added and Removed are hooked for every inputs kind, even one that matches neither
            // case below.
            _scriptContext.DataContext.Added += OnScriptContextItemAdded;
            _scriptContext.DataContext.Removed += OnScriptContextItemRemoved;

            switch (_scriptInputsProperty)
            {
                case ScriptContextItemInputsProperty inputs:
                    RegisterContextItemInputs(inputs);
                    break;

                case ScriptGlobalInputsProperty inputs:
                    RegisterGlobalInputs(inputs);
                    break;
            }
        }

        private void RegisterContextItemInputs(ScriptContextItemInputsProperty inputs)
        {
            // Only names that resolve to a current context item and also have ids are registered;
            // a name with no item yet is picked up later by OnScriptContextItemAdded.
            foreach (var contextItemName in inputs.ContextItemNames)
            {
                if (!_scriptContext.DataContext.TryGetContextItem(contextItemName, out IScriptDataContextItem contextItem))
                {
                    continue;
                }

                if (!inputs.TryGetIdsForContextItem(contextItemName, out ScriptInputsProperty.ScriptInputIdCollection inputIds))
                {
                    continue;
                }

                RegisterInputs(contextItem, inputIds);
            }
        }

        private void RegisterGlobalInputs(ScriptGlobalInputsProperty inputs)
        {
            // At construction only items carrying a data object are visited; in the global case
            // OnScriptContextItemAdded accepts any added item and RegisterInputs then filters by
            // type.
            foreach (var contextItem in _scriptContext.DataContext.ContextItems.OfType<IScriptDataContextItemWithDataObject>())
            {
                RegisterInputs(contextItem, inputs.Ids);
            }
        }

        private void RegisterInputs(IScriptDataContextItem contextItem, ScriptInputsProperty.ScriptInputIdCollection inputIds)
        {
            // The two checks are independent: an item with a data object and change detection gets
            // both subscriptions, one with neither gets none. A null data object is skipped, and
            // its fields stay unwatched unless the item is added again.
            if (contextItem is IScriptDataContextItemWithDataObject itemWithDataObject)
            {
                if (itemWithDataObject.DataObject != null)
                {
                    RegisterInputs(itemWithDataObject.DataObject, inputIds);
                }
            }

            if (contextItem is IScriptDataContextItemWithChangeDetection itemWithChangeDetection)
            {
                RegisterChanged(itemWithChangeDetection);
            }
        }

        private void RegisterInputs(ICoreDataObject coreDataObject, ScriptInputsProperty.ScriptInputIdCollection inputIds)
        {
            // Enumerate gets one callback per field name and a second that hooks the object's
            // permissions; whether and when each runs is decided by the id collection.
            inputIds.Enumerate(fieldName => RegisterInputField(coreDataObject, fieldName), () => RegisterPermissions(coreDataObject));
        }

        private void RegisterInputField(ICoreDataObject coreDataObject, LorleRix.DomainEntity.FieldName fieldName)
        {
            // Each += adds another subscription, so registering the same object twice would
            // deliver two notifications per change and need two removals.
            coreDataObject[fieldName].ValueChanged += FieldValueChanged;
        }

        private void RegisterPermissions(ICoreDataObject coreDataObject)
        {
            coreDataObject.Permissions.Changed += PermissionsChanged;
        }

        private void RegisterChanged(IScriptDataContextItemWithChangeDetection contextItem)
        {
            contextItem.Changed += OnScriptContextItemChanged;
        }

        /// <summary>
        /// Walks the context items present now; items that left earlier were already unregistered
        /// by OnScriptContextItemRemoved.
        /// </summary>
        private void Unregister()
        {
            _scriptContext.DataContext.Added -= OnScriptContextItemAdded;
            _scriptContext.DataContext.Removed -= OnScriptContextItemRemoved;

            switch (_scriptInputsProperty)
            {
                case ScriptContextItemInputsProperty inputs:
                    UnregisterContextItemInputs(inputs);
                    break;

                case ScriptGlobalInputsProperty inputs:
                    UnregisterGlobalInputs(inputs);
                    break;
            }
        }

        private void UnregisterContextItemInputs(ScriptContextItemInputsProperty inputs)
        {
            foreach (var contextItemName in inputs.ContextItemNames)
            {
                if (!_scriptContext.DataContext.TryGetContextItem(contextItemName, out IScriptDataContextItem contextItem))
                {
                    continue;
                }

                if (!inputs.TryGetIdsForContextItem(contextItemName, out ScriptInputsProperty.ScriptInputIdCollection inputIds))
                {
                    continue;
                }

                UnregisterInputs(contextItem, inputIds);
            }
        }

        private void UnregisterGlobalInputs(ScriptGlobalInputsProperty inputs)
        {
            foreach (var contextItem in _scriptContext.DataContext.ContextItems.OfType<IScriptDataContextItemWithDataObject>())
            {
                UnregisterInputs(contextItem, inputs.Ids);
            }
        }

        private void UnregisterInputs(IScriptDataContextItem contextItem, ScriptInputsProperty.ScriptInputIdCollection inputIds)
        {
            if (contextItem is IScriptDataContextItemWithDataObject itemWithDataObject)
            {
                if (itemWithDataObject.DataObject != null)
                {
                    UnregisterInputs(itemWithDataObject.DataObject, inputIds);
                }
            }

            if (contextItem is IScriptDataContextItemWithChangeDetection itemWithChangeDetection)
            {
                UnregisterChanged(itemWithChangeDetection);
            }
        }

        private void UnregisterInputs(ICoreDataObject coreDataObject, ScriptInputsProperty.ScriptInputIdCollection inputIds)
        {
            inputIds.Enumerate(fieldName => UnregisterInputField(coreDataObject, fieldName), () => UnregisterPermissions(coreDataObject));
        }

        private void UnregisterInputField(ICoreDataObject coreDataObject, LorleRix.DomainEntity.FieldName fieldName)
        {
            coreDataObject[fieldName].ValueChanged -= FieldValueChanged;
        }

        private void UnregisterPermissions(ICoreDataObject coreDataObject)
        {
            coreDataObject.Permissions.Changed -= PermissionsChanged;
        }

        private void UnregisterChanged(IScriptDataContextItemWithChangeDetection contextItem)
        {
            contextItem.Changed -= OnScriptContextItemChanged;
        }

        private void OnScriptContextItemRemoved(object sender, IScriptDataContextItem contextItem)
        {
            // Items without matching ids are ignored and raise no Changed; otherwise the item is
            // detached before Changed is raised.
            if (!TryGetInputIds(contextItem, out ScriptInputsProperty.ScriptInputIdCollection inputIds))
            {
                return;
            }

            UnregisterInputs(contextItem, inputIds);
            NotifyInputsChanged();
        }

        private void OnScriptContextItemAdded(object sender, IScriptDataContextItem contextItem)
        {
            if (!TryGetInputIds(contextItem, out ScriptInputsProperty.ScriptInputIdCollection inputIds))
            {
                return;
            }

            // Raises Changed once after registering, since the set of inputs changed even if no
            // value did.
            RegisterInputs(contextItem, inputIds);
            NotifyInputsChanged();
        }

        /// <summary>
        /// Per-context-item kind: succeeds only when ids exist under the item's name, e.g. with ids
        /// only for "Orders", an item named "Lines" fails. Global kind: always succeeds with the
        /// shared ids. Otherwise fails with null.
        /// </summary>
        private bool TryGetInputIds(IScriptDataContextItem contextItem, out ScriptInputsProperty.ScriptInputIdCollection inputIds)
        {
            if (_scriptInputsProperty is ScriptContextItemInputsProperty contextItemInputs)
            {
                if (contextItemInputs.TryGetIdsForContextItem(contextItem.Name, out inputIds))
                {
                    return true;
                }
            }

            if (_scriptInputsProperty is ScriptGlobalInputsProperty globalInputs)
            {
                inputIds = globalInputs.Ids;
                return true;
            }

            inputIds = null;
            return false;
        }

        private void FieldValueChanged(object sender, ValueChangedEventArgs eventargs)
        {
            NotifyInputsChanged();
        }

        private void PermissionsChanged(object sender, EventArgs eventArgs)
        {
            NotifyInputsChanged();
        }

        private void OnScriptContextItemChanged(object sender, EventArgs e)
        {
            NotifyInputsChanged();
        }

        /// <summary>
        /// Every handler ends here; the null-conditional call makes a change with no subscribers a
        /// no-op.
        /// </summary>
        private void NotifyInputsChanged() => Changed?.Invoke(this, EventArgs.Empty);


        /// <summary>
        /// Only unsubscribes from the context and the data objects; handlers attached to Changed
        /// stay attached.
        /// </summary>
        public void Dispose()
        {
            Unregister();
        }
    }
}
