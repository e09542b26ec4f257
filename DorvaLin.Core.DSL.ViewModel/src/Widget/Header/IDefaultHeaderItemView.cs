/*
 * Declares a measurable header item view wrapping one widget view model.
 */
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public interface IDefaultHeaderItemView
    {
        WidgetViewModel ItemViewModel { get; }

        double Measure();
    }
}
