using DorvaLin.Core.Framework.Widget.Header;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    /// <summary>
    /// A toolbar item shown as a button of its own (not inside a menu).
    /// </summary>
    public interface IToolbarButton : IToolbarCommandItem
    {
    }
}
