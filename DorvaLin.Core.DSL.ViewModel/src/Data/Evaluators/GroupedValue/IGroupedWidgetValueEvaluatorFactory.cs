/*
 * Declares three ways to create a grouped-value evaluator from a context: for a list or a chart
 * definition, each with a script context provider, and for a registration list.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Chart;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Scripting;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue
{
    public interface IGroupedWidgetValueEvaluatorFactory
    {
        IGroupedWidgetValueEvaluator CreateListEvaluator(
            IContext context,
            ScriptContextProvider scriptContextProvider,
            IGroupedValuesListDefinition widgetDefinition);

        /// <summary>
        /// Unlike CreateListEvaluator, takes no ScriptContextProvider.
        /// </summary>
        IGroupedWidgetValueEvaluator CreateRegistrationListEvaluator(
            IContext context,
            IGroupedValuesListDefinition widgetDefinition);

        IGroupedWidgetValueEvaluator CreateChartEvaluator(
            IContext context,
            ScriptContextProvider scriptContextProvider,
            IGroupedValuesChartDefinition widgetDefinition);
    }
}
