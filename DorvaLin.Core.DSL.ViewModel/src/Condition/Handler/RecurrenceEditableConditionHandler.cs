using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Condition.Handler;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using System;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
    /// <summary>
    /// The handler for the recurrence condition 'app.recurrences.RecurrenceIsEditable'.
    /// </summary>
    [HandlerForConditionAttribute("app.recurrences.RecurrenceIsEditable")]
    public class RecurrenceEditableConditionHandler : IChangeNotifyingConditionHandler
    {
        /// <summary>
        /// Cached on the first call that finds a data object. It is cleared on unload, so a later
        /// call looks it up and subscribes again.
        /// </summary>
        private ICoreDataObject _coreDataObject;

        /// <summary>
        /// Triggered upon change of Editable property of the data object's recurrence object.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Attach to Editable on first call.
        /// Return Editable value.
        /// </summary>
        public bool GetConditionResult(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            if (_coreDataObject == null)
            {
                IContextItemWithDataObject contextItemWithDataObject;
                if (sourceForm?.Context == null || !sourceForm.Context.TryGetPrimary(out contextItemWithDataObject))
                    return false;

                _coreDataObject = contextItemWithDataObject?.DataObject;
                if (_coreDataObject == null)
                    return false;

                // Subscribe only when recurrences are available. OnUnload checks the same flag, so
                // attach and detach stay paired.
                if (_coreDataObject.Recurrences.Available)
                {
                    _coreDataObject.Recurrences.EditableChanged += OnRecurrenceEditableChanged;
                }
            }

            // Read on every call rather than cached, so the value is current even without an
            // EditableChanged event.
            return _coreDataObject.Recurrences.Editable;
        }

        /// <summary>
        /// Invoke ValueChanged on change of Editable on underlying Core Data Object's recurrence object.
        /// </summary>
        private void OnRecurrenceEditableChanged(object sender, EventArgs e)
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// On handler unload, detach from Editable change on underlying Core Data Objects' recurrence object.
        /// </summary>
        public void OnUnload()
        {
            if (_coreDataObject == null)
                return;

            if (_coreDataObject.Recurrences.Available)
            {
                _coreDataObject.Recurrences.EditableChanged -= OnRecurrenceEditableChanged;
            }

            _coreDataObject = null;
        }
    }
}
