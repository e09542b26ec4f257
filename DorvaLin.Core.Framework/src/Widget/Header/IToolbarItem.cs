
/*
 * Base toolbar item: it can be kept always in the overflow and is told its parent menu.
 */
namespace DorvaLin.Core.Framework.Widget.Header {
    public interface IToolbarItem {
        bool AlwaysInOverflow { get; }

        void SetParentMenu(IToolbarMenu parentMenu);
    }
}
