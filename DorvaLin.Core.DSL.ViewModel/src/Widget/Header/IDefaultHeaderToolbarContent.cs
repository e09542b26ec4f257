/*
 * Declares a header toolbar area where item views are set and cleared individually.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public interface IDefaultHeaderToolbarContent
    {
        void SetItemView(IDefaultHeaderItemView itemView);

        void ClearItemView(IDefaultHeaderItemView itemView);
    }
}
