/*
 * Base class for address listeners that fill in field values and react to later field changes.
 * OnDataObjectSet first unsubscribes from the previous object and stores the new one. It stops if
 * any field in FieldNamesToWrite lacks full rights, then calls MapValues, stops if IsMapValid
 * fails, and only then subscribes. Subclasses supply the field list, the mapping, the subscription
 * pair and the notification text. Helper methods add or remove one handler across many fields and
 * show a hint notification.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Notification;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    public abstract class AddressFieldListenerBase : CoreDataObjectListenerBase
    {
        private readonly IWindowManager _windowManager;

        /// <summary>
        /// Set only in OnDataObjectSet; all helper methods index into it, so they need that call to
        /// have happened first.
        /// </summary>
        protected ICoreDataObject Address { get; private set; }

        public abstract IEnumerable<FieldName> FieldNamesToWrite { get; }

        protected AddressFieldListenerBase(IWindowManager windowManager)
        {
            _windowManager = windowManager;
        }

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            // Handlers on a previous data object are removed before the new one is taken.
            if (Address != null)
            {
                // This runs even when the previous object was never subscribed (rights missing or
                // invalid map), so UnSubscribeToFieldChanges must cope with handlers that were
                // never added.
                UnSubscribeToFieldChanges();
            }
            Address = coreDataObject;

            if (DoNotHaveRightToWriteNecessaryFields())
            {
                return;
            }

            MapValues();

            if (!IsMapValid())
            {
                return;
            }

            SubscribeToFieldChanges();
        }

        internal virtual bool DoNotHaveRightToWriteNecessaryFields()
        {
            foreach (var fn in FieldNamesToWrite)
            {
                // Only FieldRight.Full passes; any other right stops the listener. An empty field
                // list passes.
                if (Address[fn].Right != FieldRight.Full)
                {
                    return true;
                }
            }
            return false;
        }

        internal virtual bool IsMapValid()
        {
            return true;
        }

        protected abstract void MapValues();
        protected abstract void SubscribeToFieldChanges();
        protected abstract void UnSubscribeToFieldChanges();

        protected void ShowNotification(string changedField)
        {
            ShowNotification(new List<string> { changedField });
        }

        protected void ShowNotification(List<string> changedFields)
        {
            // An empty list shows no notification at all.
            if (changedFields.Count == 0)
            {
                return;
            }

            // The message comes from the subclass; the icon is chosen by the key string and the
            // third argument is passed as null.
            var notificationViewModel = new NotificationViewModel(AssembleNotificationMessage(changedFields),
                    "notification_icon_hint", null);
            _windowManager.ShowNotification(notificationViewModel);
        }

        protected abstract string AssembleNotificationMessage(List<string> changedFields);

        protected void ListenToFieldChanges(FieldName fieldName, ValueChangedEventHandler handler)
        {
            Address[fieldName].ValueChanged += handler;
        }

        protected void DoNotListenToFieldChanges(FieldName fieldName, ValueChangedEventHandler handler)
        {
            Address[fieldName].ValueChanged -= handler;
        }

        protected void ListenToAllField(IEnumerable<FieldName> fieldNames, ValueChangedEventHandler handler)
        {
            foreach (var name in fieldNames)
            {
                ListenToFieldChanges(name, handler);
            }
        }

        protected void RemoveListenerFromAllFields(IEnumerable<FieldName> fieldNames, ValueChangedEventHandler handler)
        {
            foreach (var name in fieldNames)
            {
                DoNotListenToFieldChanges(name, handler);
            }
        }

        protected bool FieldHasValue(object sender)
        {
            var coreField = sender as ICoreField;
            // Reads the field of the same name on Address rather than the sender's own value;
            // null, empty and whitespace all count as no value.
            return !string.IsNullOrWhiteSpace(Address[coreField?.FieldName].GetValue<string>());
        }
    }
}
