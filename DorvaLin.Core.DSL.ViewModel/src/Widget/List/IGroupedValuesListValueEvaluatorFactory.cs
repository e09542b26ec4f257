/*
 * Declares a factory that builds a grouped widget value evaluator from a context, a script context
 * provider and a grouped values list definition.
 */
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public interface IGroupedValuesListValueEvaluatorFactory
    {
        IGroupedWidgetValueEvaluator Create(IContext context, ScriptContextProvider scriptContextProvider, 
            IGroupedValuesListDefinition groupedValuesListDefinition);
    }
}
