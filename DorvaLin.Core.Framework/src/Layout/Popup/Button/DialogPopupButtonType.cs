/*
 * The role of a dialog popup button, in the three kinds that DialogResult also names, besides
 * None.
 */
namespace DorvaLin.Core.Framework.Layout.Popup.Button
{
    public enum DialogPopupButtonType
    {

        Positive,
        Neutral,
        Negative

    }
}
