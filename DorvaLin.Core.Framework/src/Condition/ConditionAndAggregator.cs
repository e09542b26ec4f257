/*
 * Yields true only when the base value is true and no enabled condition evaluates to false. Failed
 * evaluations count as passing, and with no enabled conditions the result equals the base value.
 */
namespace DorvaLin.Core.Framework.Condition
{
    using System.Linq;
    using DorvaLin.Core.Framework.Condition;

    public class ConditionAndAggregator : ConditionAggregator
    {
        public ConditionAndAggregator(bool defaultValue)
            : base(defaultValue)
        {
        }

        protected override bool CalculateValue()
        {
            if (!BaseValue)
            {
                return false;
            }

            // All stops at the first false, so later conditions are not evaluated.
            return Conditions.Where(condition => condition.Enabled)
                .Select(EvaluateCondition)
                .All(conditionResult => conditionResult != false);
        }
    }
}
