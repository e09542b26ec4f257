/*
 * Wraps an existing script context so scripts can reach one data object under a variable name,
 * while parsing and the data context still come from the inner context. On each Evaluate it builds
 * a ScriptCoreDataObject view of the object (only the first time) and copies the caller's options.
 * If no app-id override is set, it fills one from the object type's namespace. It then adds the
 * view as a temporary global and passes the script to the inner context. Change listeners join the
 * inner context's listener with a nested one that watches the object's fields and permissions
 * named in a script property's inputs.
 */
using System;
using System.Collections.Generic;
using VelreRa.Extensions;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Events;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Scripting.Data;
using DorvaLin.Core.Framework.Scripting.Data.Context;
using DorvaLin.Core.Framework.Scripting.Evaluators.Listeners;
using DorvaLin.Core.Framework.Scripting.Permission;

namespace DorvaLin.Core.Framework.Scripting
{
    internal class ScriptCoreDataObjectWrapperContext : IScriptContext, IScriptExecutionOptionsProvider
    {
        private readonly IScriptPermissionOwnerFactory _scriptPermissionOwnerFactory;
        private readonly IScriptContext _scriptContext;
        private readonly ICoreDataObject _coreDataObject;
        private readonly string _coreDataObjectVariableName;

        /// <summary>
        /// Built on the first Evaluate and reused after that; a Clone starts without one.
        /// </summary>
        private ScriptCoreDataObject _scriptCoreDataObject;
        /// <summary>
        /// Holds the options of the latest Evaluate, so Options is null until the first evaluation
        /// and each later call replaces it.
        /// </summary>
        private ScriptExecutionOptions _options;

        public IScriptExecutionOptions Options => _options;

        public IScriptDataContext DataContext => _scriptContext.DataContext;

        public ScriptCoreDataObjectWrapperContext(IScriptPermissionOwnerFactory scriptPermissionOwnerFactory,
            IScriptContext scriptContext, ICoreDataObject coreDataObject, string coreDataObjectVariableName)
        {
            _scriptPermissionOwnerFactory = scriptPermissionOwnerFactory;
            _scriptContext = scriptContext;
            _coreDataObject = coreDataObject;
            _coreDataObjectVariableName = coreDataObjectVariableName;
        }

        public ScriptResult<TResultValue> Evaluate<TResultValue>(IScript script, ScriptExecutionOptions options = null)
        {
            if (_scriptCoreDataObject == null)
            {
                // The view gets this wrapper, not the inner context.
                _scriptCoreDataObject = new ScriptCoreDataObject(_scriptPermissionOwnerFactory, this, _coreDataObject);
            }

            // The caller's options are cloned, so the override and the variable set below never
            // change the caller's instance; null options become a fresh empty set.
            _options = options?.Clone() ?? new ScriptExecutionOptions();
            if (string.IsNullOrEmpty(_options.InAppIdOverride))
            {
                // Set InApp ID override from object type.
                string @namespace;
                // Only the namespace part of the object type is kept; the id part is thrown away.
                StringExtensions.ExtractNamespaceAndId(_coreDataObject.ObjectType, out @namespace, out _);

                _options.InAppIdOverride = @namespace;
            }
            // The object's view is passed in only through this evaluation's options, under "do" or
            // "current" as the repository chose.
            _options.SetTemporaryGlobalVariable(_coreDataObjectVariableName, _scriptCoreDataObject);

            return _scriptContext.Evaluate<TResultValue>(script, _options);
        }

        public IScriptInstance CreateScriptInstance(string source)
        {
            // The instance is bound to this wrapper, so its evaluations go through the variable
            // injection above.
            return new ScriptInstance(source, this);
        }

        public IScriptChangeListener CreateScriptChangeListener(IScriptProperty scriptProperty)
        {
            var scriptChangeListener = _scriptContext.CreateScriptChangeListener(scriptProperty);

            // A property with no inputs needs no object subscriptions, so the inner listener is
            // returned unchanged.
            if (scriptProperty.Inputs == null)
            {
                return scriptChangeListener;
            }

            var coreDataObjectScriptChangeListener =
                new CoreDataObjectScriptChangeListener(_coreDataObjectVariableName, _coreDataObject,
                    scriptProperty.Inputs);

            // Object-level changes and whatever the inner listener tracks are merged into a single
            // listener for the caller.
            return new CombiningScriptChangeListener(
                coreDataObjectScriptChangeListener,
                scriptChangeListener);
        }

        public IScript ParseScript(string source)
        {
            return _scriptContext.ParseScript(source);
        }

        public IScriptContext Clone()
        {
            // The clone shares the inner context, the object and the variable name, but not
            // _options or the cached view.
            return new ScriptCoreDataObjectWrapperContext(_scriptPermissionOwnerFactory, _scriptContext, _coreDataObject, _coreDataObjectVariableName);
        }

        public void Dispose()
        {
            // Does not need to dispose anything.
        }

        /// <summary>
        /// Raises Changed when a watched field value or the object's permissions change. It
        /// subscribes to the object only through the register and unregister callbacks given to its
        /// EventCoordinator.
        /// </summary>
        private class CoreDataObjectScriptChangeListener : IScriptChangeListener
        {
            private readonly string _contextItemName;
            private readonly ICoreDataObject _coreDataObject;
            private readonly ScriptInputsProperty _inputs;

            private readonly EventCoordinator _changedEventCoordinator;

            public event EventHandler Changed
            {
                add
                {
                    _changedEventCoordinator.Add(value);
                }
                remove
                {
                    _changedEventCoordinator.Remove(value);
                }
            }

            public CoreDataObjectScriptChangeListener(string contextItemName, ICoreDataObject coreDataObject,
                ScriptInputsProperty inputs)
            {
                _contextItemName = contextItemName;
                _coreDataObject = coreDataObject;
                _inputs = inputs;

                // The coordinator manages the Changed handlers and receives RegisterInputs and
                // UnregisterInputs as its subscribe and unsubscribe callbacks.
                _changedEventCoordinator = new EventCoordinator(this, RegisterInputs, UnregisterInputs);
            }

            /// <summary>
            /// Global inputs apply whatever the variable name. Context-item inputs apply only when
            /// they list ids for this wrapper's variable name. Any other case subscribes to
            /// nothing.
            /// </summary>
            private void RegisterInputs()
            {
                var globalInputs = _inputs as ScriptGlobalInputsProperty;
                if (globalInputs != null)
                {
                    RegisterInputs(globalInputs.Ids);
                    return;
                }

                var contextItemInputs = _inputs as ScriptContextItemInputsProperty;
                if (contextItemInputs != null &&
                    contextItemInputs.TryGetIdsForContextItem(_contextItemName, out var ids))
                {
                    RegisterInputs(ids);
                }
            }

            private void RegisterInputs(ScriptInputsProperty.ScriptInputIdCollection inputIds)
            {
                // Field ids go to the field-subscribing callback and the permission input to the
                // permissions callback.
                inputIds.Enumerate(RegisterFieldChanged, RegisterPermissionsChanged);
            }

            private void RegisterFieldChanged(FieldName fieldName)
            {
                _coreDataObject[fieldName].ValueChanged += FieldValueChanged;
            }

            private void RegisterPermissionsChanged()
            {
                _coreDataObject.Permissions.Changed += PermissionsChanged;
            }

            /// <summary>
            /// Mirrors RegisterInputs by resolving the same ids, so each handler added there is
            /// removed here.
            /// </summary>
            private void UnregisterInputs()
            {
                var globalInputs = _inputs as ScriptGlobalInputsProperty;
                if (globalInputs != null)
                {
                    UnregisterInputs(globalInputs.Ids);
                    return;
                }

                var contextItemInputs = _inputs as ScriptContextItemInputsProperty;
                if (contextItemInputs != null &&
                    contextItemInputs.TryGetIdsForContextItem(_contextItemName, out var ids))
                {
                    UnregisterInputs(ids);
                }
            }

            private void UnregisterInputs(ScriptInputsProperty.ScriptInputIdCollection inputIds)
            {
                inputIds.Enumerate(UnregisterFieldChanged, UnregisterPermissionsChanged);
            }

            private void UnregisterFieldChanged(FieldName fieldName)
            {
                _coreDataObject[fieldName].ValueChanged -= FieldValueChanged;
            }

            private void UnregisterPermissionsChanged()
            {
                _coreDataObject.Permissions.Changed -= PermissionsChanged;
            }

            private void FieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
            {
                RaiseChanged();
            }

            private void PermissionsChanged(object sender, EventArgs eventArgs)
            {
                RaiseChanged();
            }

            private void RaiseChanged()
            {
                _changedEventCoordinator.Invoke(EventArgs.Empty);
            }

            /// <summary>
            /// Detaches the handlers from the object's fields and permissions.
            /// </summary>
            public void Dispose()
            {
                UnregisterInputs();
            }
        }
    }
}
