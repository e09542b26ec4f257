/*
 * Carries the field changes of one event. The sequence is copied into an array at construction, so
 * a lazy query runs only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorleRix.DomainEntity
{
    public class DataObjectFieldsChangedEventArgs : EventArgs
    {
        public DataObjectFieldChange[] Changes { get; }

        public DataObjectFieldsChangedEventArgs(IEnumerable<DataObjectFieldChange> changes)
        {
            Changes = changes.ToArray();
        }
    }
}
