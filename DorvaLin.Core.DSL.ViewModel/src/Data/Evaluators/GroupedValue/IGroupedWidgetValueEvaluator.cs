using DorvaLin.Core.Framework.Common.Evaluators;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue
{
    /// <summary>
    /// Evaluates the grouped values that a list or chart widget shows.
    /// </summary>
    public interface IGroupedWidgetValueEvaluator : IValueEvaluator<IGroupedWidgetValues>
    {
    }
}
