/*
 * Carries a change action and the affected direct permission entries for a permissions-changed
 * event. Public callers can only build one with no entries, while internal code can attach one
 * entry or a batch.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data.Permission.Entry;

namespace DorvaLin.Core.Framework.Data.Handler.Permission.Direct
{
    public class CoreDirectPermissionsChangedEventArgs : EventArgs
    {
        private readonly List<ICoreDirectPermissionEntry> _entryList = new List<ICoreDirectPermissionEntry>();
        public CoreDirectPermissionsChangedEventArgs(CoreDirectPermissionsChangedEventAction action) => Action = action;

        internal CoreDirectPermissionsChangedEventArgs(CoreDirectPermissionsChangedEventAction action, ICoreDirectPermissionEntry entry) : this(action) => _entryList.Add(entry);

        /// <summary>
        /// Chains to the action-only constructor first, so Action is set before entries are
        /// appended; a null sequence makes AddRange throw.
        /// </summary>
        internal CoreDirectPermissionsChangedEventArgs(CoreDirectPermissionsChangedEventAction action, IEnumerable<ICoreDirectPermissionEntry> entries) : this(action) => _entryList.AddRange(entries);
        public CoreDirectPermissionsChangedEventAction Action { get; }

        /// <summary>
        /// Returns the backing list itself, typed read-only, rather than a copy.
        /// </summary>
        public IReadOnlyList<ICoreDirectPermissionEntry> Entries => _entryList;
    }
}
