/*
 * Declares header content with a settable width, one title area and two toolbar areas, matching
 * the View and Action toolbar types.
 */
using DorvaLin.Core.Framework.Widget.Header;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public enum DefaultHeaderToolbarType
    {
        View,
        Action
    }

    public interface IDefaultHeaderContent : IHeaderContent
    {
        double Width { get; set; }

        IDefaultHeaderTitleContent TitleContent { get; }

        IDefaultHeaderToolbarContent ViewToolbarContent { get; }

        IDefaultHeaderToolbarContent ActionToolbarContent { get; }
    }
}
