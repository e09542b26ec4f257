/*
 * Carries the old and new value of a change. OldValue is nullable because a cached condition can
 * report a change before it was ever read.
 */
namespace DorvaLin.Core.Framework.Condition
{
    public class ConditionValueChangedArgs
    {
        public bool? OldValue { get; }

        public bool NewValue { get; }

        public ConditionValueChangedArgs(bool? oldValue, bool newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
