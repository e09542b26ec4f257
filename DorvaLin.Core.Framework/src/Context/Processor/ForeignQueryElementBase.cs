using System;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Context.Processor
{
    /// <summary>
    /// Ties one query part to a field of a context item's data object and calls the reload action
    /// when that field's value or the whole data object changes.
    /// </summary>
    public abstract class ForeignQueryElementBase : IForeignQueryElement
    {
        private Action _reloadAction;
        private readonly FieldName _foreignFieldName;
        private ICoreField _foreignField;
        public abstract void Update();

        /// <summary>
        /// Resolved and subscribed on first access, so a field that cannot be found throws only
        /// when Update first reads it.
        /// </summary>
        protected ICoreField ForeignField => GetForeignField();

        public IContextItemWithDataObject ContextItem { get; }

        protected ForeignQueryElementBase(IContextItemWithDataObject dataObjectContextItem, FieldName dataObjectFieldName, Action reloadAction)
        {
            // Store underlying item
            ContextItem = dataObjectContextItem;
            _foreignFieldName = dataObjectFieldName;
            _reloadAction = reloadAction;

            // Try to subscribe to data object change events
            if (ContextItem is IContextItemWithReplaceableDataObject replaceableDataObjectItem)
                replaceableDataObjectItem.DataObjectReplaced += ContextItemOnDataObjectReplaced;
        }

        private ICoreField GetForeignField()
        {
            if (_foreignField == null)
            {
                _foreignField = ContextItem?.DataObject?[_foreignFieldName];

                // If the field isn't available, end the filter processing chain and add something that can't be satisfied by local queries.
                if (_foreignField == null)
                    throw new UnsatisfiableQueryPlaceholderException(_foreignFieldName);

                // Subscribes once per resolved field. The cache is cleared when the data object is
                // replaced or unloaded, which makes the next access subscribe to the new object's
                // field.
                _foreignField.ValueChanged += ForeignFieldOnValueChanged;
            }

            return _foreignField;
        }

        private void ContextItemOnDataObjectReplaced(IContextItemWithDataObject contextitem, DataObjectReplacedEventArgs eventargs)
        {
            if (_foreignField != null)
            {
                // Unsubscribes from the old object's field before reloading, so the outdated field
                // can no longer trigger reloads.
                _foreignField.ValueChanged -= ForeignFieldOnValueChanged;
                _foreignField = null;
            }

            // Use ValueChanged logic to refresh available values, if a reload action method is given.
            _reloadAction?.Invoke();
        }

        private void ForeignFieldOnValueChanged(object sender, ValueChangedEventArgs eventargs)
        {
            // We reload everything because the value of "our" field might change then as well.
            // That way, we "instantly" refresh our picked values with the newly available data.
            _reloadAction?.Invoke();
        }

        /// <summary>
        /// Removes every subscription and the reload action so this element stops reacting after
        /// unload.
        /// </summary>
        public void OnUnload()
        {
            if (_foreignField != null)
            {
                _foreignField.ValueChanged -= ForeignFieldOnValueChanged;
                _foreignField = null;
            }
            
            if (ContextItem != null)
            {
                if (ContextItem is IContextItemWithReplaceableDataObject replaceableDataObjectItem)
                    replaceableDataObjectItem.DataObjectReplaced -= ContextItemOnDataObjectReplaced;

                _reloadAction = null;
            }
        }
    }
}
