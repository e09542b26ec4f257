/*
 * Declares a header item whose responsive visibility is initialized, set and reset.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public interface IDefaultHeaderResponsiveItem
    {
        void InitializeResponsiveness();

        void SetResponsiveVisible(bool responsiveVisible);

        void ResetResponsiveness();
    }
}
