/*
 * Keeps a record's permissions in a list and raises CollectionChanged after each change through
 * OnCollectionChanged. BatchChange counts its nesting in _batchDepth. Changes made while it runs
 * only set _changedInBatch, and the outermost call raises a single event after its action returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// The permissions of a record. CollectionChanged is raised once per change, and once for a
    /// whole BatchChange.
    /// </summary>
    public class PermissionCollection : IPermissionCollection
    {
        private readonly List<Permission> _permissions = new List<Permission>();
        /// <summary>
        /// Number of BatchChange calls now running. Nested calls raise it above 1, and only the
        /// return to 0 may raise the deferred event.
        /// </summary>
        private int _batchDepth;
        private bool _changedInBatch;

        public PermissionCollection()
        {
        }

        public PermissionCollection(IEnumerable<Permission> permissions)
        {
            if (permissions != null)
            {
                // A null sequence gives an empty collection, and construction never raises
                // CollectionChanged.
                _permissions.AddRange(permissions);
            }
        }

        public event EventHandler CollectionChanged;

        public int Count => _permissions.Count;

        public void Add(Permission permission)
        {
            _permissions.Add(permission);
            OnCollectionChanged();
        }

        public void AddRange(IEnumerable<Permission> permissions)
        {
            _permissions.AddRange(permissions);
            OnCollectionChanged();
        }

        public bool Remove(Permission permission)
        {
            // Removes only the first equal item, so a duplicate stays. The event is raised only
            // when something was removed.
            var removed = _permissions.Remove(permission);
            if (removed)
            {
                OnCollectionChanged();
            }
            return removed;
        }

        public void RemoveRange(IEnumerable<Permission> permissions)
        {
            // ToList runs first, so this collection itself can be passed without changing the list
            // while it is enumerated. Remove stands left of || so it runs for every item: for A
            // and X with only A present, the result is true and X is still tried.
            var removed = permissions.ToList().Aggregate(false, (any, permission) => _permissions.Remove(permission) || any);
            if (removed)
            {
                OnCollectionChanged();
            }
        }

        public void Replace(IEnumerable<Permission> newPermissions)
        {
            // Copied before Clear, so a sequence read from this collection still yields the old
            // items.
            var permissions = newPermissions.ToList();
            _permissions.Clear();
            _permissions.AddRange(permissions);
            OnCollectionChanged();
        }

        public void BatchChange(Action fieldValueChanges)
        {
            _batchDepth++;
            try
            {
                fieldValueChanges();
            }
            finally
            {
                _batchDepth--;
            }
            // A nested call ends with _batchDepth above 0 and leaves the event to the outer call.
            if (_batchDepth == 0 && _changedInBatch)
            {
                _changedInBatch = false;
                CollectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnCollectionChanged()
        {
            if (_batchDepth > 0)
            {
                _changedInBatch = true;
                return;
            }
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerator<Permission> GetEnumerator()
        {
            return _permissions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
