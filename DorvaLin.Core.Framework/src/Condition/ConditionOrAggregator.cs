/*
 * Yields true when the base value is true or any enabled condition evaluates to true. Failed
 * evaluations count as false, and with no enabled conditions the result equals the base value.
 */
namespace DorvaLin.Core.Framework.Condition
{
    using System.Linq;

    public class ConditionOrAggregator : ConditionAggregator
    {
        public ConditionOrAggregator(bool defaultValue)
            : base(defaultValue)
        {
        }

        protected override bool CalculateValue()
        {
            if (BaseValue)
            {
                return true;
            }

            // Any stops at the first true, so later conditions are not evaluated.
            return Conditions
                .Where(condition => condition.Enabled)
                .Select(EvaluateCondition)
                .Any(conditionResult => conditionResult == true);
        }
    }
}
