using DorvaLin.Core.Framework.Condition.Handler;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Data;
using System;
using DorvaLin.Core.Framework.Widget;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Progress;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
    /// <summary>
    ///  Base class for xRM condition handlers, which listen to all the changes of the fields they depend on.
    /// </summary>
    public abstract class FieldListeningConditionHandlerBase : IChangeNotifyingConditionHandler
    {
        /// <summary>
        /// Set by the first GetConditionResult call that finds a primary context item. From then
        /// on, the lookup and subscription are skipped.
        /// </summary>
        private IContextItemWithDataObject _contextItem;

        /// <summary>
        /// A list of dependent fields, which will be listened for value changes.
        /// </summary>
        protected abstract IEnumerable<FieldName> Fields { get; }

        /// <summary>
        /// Calculate the condition result, e.g. by reading the dependent fields from the provided data object.
        /// </summary>
        /// <param name="coreDataObject">Provides access to the dependent fields.</param>
        /// <param name="progressTracker">As usual. Not to be ignored for long running synchronous tasks.</param>
        protected abstract bool CalculateConditionResult(ICoreDataObject coreDataObject, IProgressTracker progressTracker);

        /// <summary>
        /// As usual. Will be triggered when Fields are changed.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Obtains the data object upon first call and attaches to Field value changes.
        /// Then returns the data object result.
        /// </summary>
        public bool GetConditionResult(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            if (_contextItem == null)
            {
                IContextItemWithDataObject contextItem;
                // Without a form context or primary item, the result is false and nothing is
                // cached, so the next call tries again.
                if (sourceForm?.Context == null || !sourceForm.Context.TryGetPrimary(out contextItem))
                    return false;

                // Cached even without a data object, so the subscriptions below report a data
                // object set later.
                _contextItem = contextItem;

                // Fields is enumerated again when detaching, so it must yield the same names each
                // time for every handler to be removed.
                RegisterToCoreDataObject(_contextItem.DataObject);

                if (_contextItem is IContextItemWithReplaceableDataObject replaceableDataObject)
                    replaceableDataObject.DataObjectReplaced += OnDataObjectReplaced;
            }

            // Checked on every call because a replaceable context item can swap its data object
            // after the first call.
            if (_contextItem.DataObject == null)
                return false;

            return CalculateConditionResult(_contextItem.DataObject, sourceForm?.ProgressTracker);
        }

        /// <summary>
        /// Attach to field value changes on core data object.
        /// </summary>
        private void RegisterToCoreDataObject(ICoreDataObject coreDataObject)
        {
            if (coreDataObject == null)
                return;

            foreach (var fieldName in Fields)
            {
                var field = coreDataObject[fieldName];
                if (field != null)
                    field.ValueChanged += OnFieldValueChanged;
            }
        }

        /// <summary>
        /// Detach from field value changes on core data object.
        /// </summary>
        private void DeregisterFromFieldChanges(ICoreDataObject coreDataObject)
        {
            if (coreDataObject == null)
                return;

            foreach (var fieldName in Fields)
            {
                var field = coreDataObject[fieldName];
                if (field != null)
                    field.ValueChanged -= OnFieldValueChanged;
            }
        }

        /// <summary>
        /// Move on attachment to new data object. Detach from field value changes on old core data object,
        /// attach to field value changes on new core data object and invoke ValueChanged (and OnFieldValueChanged).
        /// </summary>
        private void OnDataObjectReplaced(IContextItemWithDataObject contextItem, DataObjectReplacedEventArgs eventArgs)
        {
            // Detach from the previous object first, so its fields no longer raise ValueChanged.
            // Then raise once, since the result may differ for the new record.
            DeregisterFromFieldChanges(eventArgs.PreviousObject);
            RegisterToCoreDataObject(contextItem.DataObject);
            RaiseFieldValueChange();
        }

        /// <summary>
        /// Called upon change of any of the fields in the Fields list.
        /// </summary>
        private void OnFieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            RaiseFieldValueChange();
        }

        /// <summary>
        /// When any of the fields are changed, first OnFieldValueChanged and later ValueChanged are triggered.
        /// </summary>
        private void RaiseFieldValueChange()
        {
            // The subclass hook runs before listeners are told, so any state it updates is ready
            // when they re-evaluate the condition.
            OnFieldValueChanged();
            NotifyValueChange();
        }

        /// <summary>
        /// Override to implement anything to be done when a field value is changed.
        /// </summary>
        protected virtual void OnFieldValueChanged()
        {
        }

        /// <summary>
        /// As usual.
        /// </summary>
        protected void NotifyValueChange()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when handler is unloaded. Detach from attached data object and value changes on its fields.
        /// </summary>
        public void OnUnload()
        {
            if (_contextItem == null)
                return;

            if (_contextItem is IContextItemWithReplaceableDataObject replaceableDataObject)
                replaceableDataObject.DataObjectReplaced -= OnDataObjectReplaced;

            // Only the current data object is still attached, because earlier ones were detached
            // when they were replaced.
            DeregisterFromFieldChanges(_contextItem.DataObject);
        }
    }
}
