/*
 * Declares a header title area with a minimum width and one view.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public interface IDefaultHeaderTitleContent
    {
        double MinWidth { get; }

        void SetView(IDefaultHeaderItemView itemView);
    }
}
