/*
 * A read-only collection of Permission that also offers add, remove and replace operations and a
 * CollectionChanged event. BatchChange takes its changes as one Action, so a set of edits can be
 * applied as a group.
 */
namespace LorleRix.DomainEntity
{
    using System;
    using System.Collections.Generic;

    public interface IPermissionCollection : IReadOnlyCollection<Permission>
    {
        void Add(Permission permission);

        void AddRange(IEnumerable<Permission> permissions);

        bool Remove(Permission permission);

        void RemoveRange(IEnumerable<Permission> permissions);

        void Replace(IEnumerable<Permission> newPermissions);

        void BatchChange(Action fieldValueChanges);

        event EventHandler CollectionChanged;
    }
}
