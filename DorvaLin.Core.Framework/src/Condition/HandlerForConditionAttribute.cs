/*
 * Tags a condition handler type with the condition id that ConditionHandlerRepository uses to find
 * it.
 */
namespace DorvaLin.Core.Framework.Condition
{
    using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;

    public class HandlerForConditionAttribute : AppConstructWithIdAttribute
    {
        public HandlerForConditionAttribute(string conditionId)
            : base(conditionId)
        {
        }
    }
}
