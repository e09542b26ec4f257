/*
 * Looks up the condition handler for a given condition property.
 */
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Condition.Handler;

namespace DorvaLin.Core.Framework.Condition
{
	public interface IConditionHandlerRepository
	{
		IConditionHandler GetConditionHandler(ConditionProperty conditionProperty);
	}
}
