/*
 * How a popup is presented, as a Dialog or an Overlay. Dialog is the default value.
 */
namespace DorvaLin.Core.Framework.Layout.Popup
{
    public enum PopupStyle
    {

        Dialog,
        Overlay

    }
}
