/*
 * Declares a delegate that builds evaluator options from an aggregation function.
 */
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue
{
    public delegate GroupedContextItemWidgetValueEvaluatorOptions GroupedContextItemWidgetValueEvaluatorOptionsFactory(AggregationFunction function);
}
