/*
 * Carries the previous value of a changed parameter. The parameterless constructor marks it
 * absent, so HasOldValue, not a null OldValue, tells the two cases apart.
 */
using System;

namespace LorleRix.DomainEntity
{
    public class DataObjectParameterChangedEventArgs : EventArgs
    {
        public bool HasOldValue { get; }
        public object OldValue { get; }

        public DataObjectParameterChangedEventArgs(object oldValue)
        {
            OldValue = oldValue;
            HasOldValue = true;
        }

        public DataObjectParameterChangedEventArgs()
        {
            HasOldValue = false;
        }
    }
}
