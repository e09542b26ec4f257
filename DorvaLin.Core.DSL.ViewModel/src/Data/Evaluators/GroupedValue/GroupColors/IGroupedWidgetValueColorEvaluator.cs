/*
 * Declares a lookup that maps an integer index to a color.
 */
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue.GroupColors
{
    public interface IGroupedWidgetValueColorEvaluator
    {
        Color GetColor(int index);
    }
}
