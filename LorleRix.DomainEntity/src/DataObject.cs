/*
 * Represents a record of some object type whose field edits raise change events. Adding, replacing
 * or removing field entries is turned into DataObjectFieldChange lists, with old values where
 * known, and raised as FieldsChanged. Setting SyncPermission or ForeignEditPermission raises that
 * property's own event with the previous value. The identifier comes from the custom query alias
 * field when that field is present, and equality adds the ETag to the base comparison.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    [JsonConverter(typeof(DataObjectConverter))]
    public class DataObject : XrmObject, IDataObject
    {
        public string ETag { get; set; }
        public bool Writable { get; set; }
        public IPermissionCollection Permissions { get; } = new PermissionCollection();
        public int? MaxJournalId { get; set; }
        public bool IsFavorite { get; set; }

        public DataObject(ObjectTypeName objectTypeName)
        {
            ObjectTypeName = objectTypeName;
            // Subscribing here means that only field edits made after construction raise
            // FieldsChanged, and handlers see only edits made after they attach.
            Fields.CollectionChanged += FieldsOnCollectionChanged;
        }

        protected override string GetGguid()
        {
            // Records returned by a custom query carry their id under RecordGguid. If that key
            // exists with a null value, null is returned instead of the base id.
            return Fields.ContainsKey(CustomQueryAliases.RecordGguid) ? Fields[CustomQueryAliases.RecordGguid]?.ToString() : base.GetGguid();
        }

        public event DataObjectFieldsChangedEventHandler FieldsChanged;

        private void FieldsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            // Other actions, such as Reset or Move, leave this null and raise no event.
            IEnumerable<DataObjectFieldChange> eventChanges = null;

            if (eventArgs.Action == NotifyCollectionChangedAction.Add)
            {
                eventChanges = eventArgs.NewItems.Cast<KeyValuePair<FieldName, object>>().Select((newItem, index) => new DataObjectFieldChange(newItem.Key));
            }
            else if (eventArgs.Action == NotifyCollectionChangedAction.Replace)
            {
                // Each new item is paired with the old item at the same index to recover its
                // previous value.
                eventChanges = eventArgs.NewItems.Cast<KeyValuePair<FieldName, object>>().Select((newItem, index) => CreateReplaceFieldChange(eventArgs, newItem, index));
            }
            else if (eventArgs.Action == NotifyCollectionChangedAction.Remove)
            {
                // Removed entries report the value they held before removal.
                eventChanges = eventArgs.OldItems.Cast<KeyValuePair<FieldName, object>>().Select((oldItem, index) => new DataObjectFieldChange(oldItem.Key, oldItem.Value));
            }

            if (eventChanges != null)
            {
                // With no subscribers the argument is never evaluated, so the lazy queries above
                // never run. Otherwise the event args materialize them once.
                FieldsChanged?.Invoke(this, new DataObjectFieldsChangedEventArgs(eventChanges));
            }
        }

        private static DataObjectFieldChange CreateReplaceFieldChange(NotifyCollectionChangedEventArgs eventArgs, KeyValuePair<FieldName, object> newItem, int index)
        {
            var hasOldValue = false;
            object oldValue = null;
            if (eventArgs.Action == NotifyCollectionChangedAction.Replace)
            {
                // If the old list is shorter, a default pair comes back, and its key normally
                // fails the match below.
                var oldItem = eventArgs.OldItems.Cast<KeyValuePair<FieldName, object>>().ElementAtOrDefault(index);
                // The old value is kept only when the old and new entries share a key. Otherwise
                // the change reports no old value.
                if (oldItem.Key == newItem.Key)
                {
                    hasOldValue = true;
                    oldValue = oldItem.Value;
                }
            }
            return hasOldValue
                ? new DataObjectFieldChange(newItem.Key, oldValue)
                : new DataObjectFieldChange(newItem.Key);
        }

        private SyncPermission _syncPermission;

        public SyncPermission SyncPermission
        {
            get
            {
                return _syncPermission;
            }
            set
            {
                // The prior value is captured before assignment so the event can report it. The
                // event fires on every set, even when the value is unchanged, and
                // ForeignEditPermission follows the same pattern.
                var oldSyncPermission = _syncPermission;
                _syncPermission = value;
                OnSyncPermissionChanged(oldSyncPermission);
            }
        }

        public event DataObjectParameterChangedEventHandler SyncPermissionChanged;

        private int _foreignEditPermission;

        public int ForeignEditPermission
        {
            get
            {
                return _foreignEditPermission;
            }
            set
            {
                var oldForeignEditPermission = _foreignEditPermission;
                _foreignEditPermission = value;
                OnForeignEditPermissionChanged(oldForeignEditPermission);
            }
        }

        public event DataObjectParameterChangedEventHandler ForeignEditPermissionChanged;

        private void OnSyncPermissionChanged(SyncPermission oldValue)
        {
            SyncPermissionChanged?.Invoke(this, new DataObjectParameterChangedEventArgs(oldValue));
        }

        private void OnForeignEditPermissionChanged(int oldValue)
        {
            ForeignEditPermissionChanged?.Invoke(this, new DataObjectParameterChangedEventArgs(oldValue));
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime type must match, so a DataObject never equals a DossierDataObject
            // with the same content.
            if (obj.GetType() != this.GetType()) return false;

            return Equals((DataObject)obj);
        }

        private bool Equals(DataObject other)
        {
            // Objects equal by the base rules but with ETags "1" and "2" are unequal, while two
            // null ETags match.
            return base.Equals(other) && string.Equals(ETag, other.ETag);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (base.GetHashCode()*397) ^ (ETag != null ? ETag.GetHashCode() : 0);
            }
        }
    }
}
