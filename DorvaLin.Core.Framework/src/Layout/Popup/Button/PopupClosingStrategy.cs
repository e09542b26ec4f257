/*
 * Sets whether a popup button closes its popup, and if so, before or after its action runs.
 */
namespace DorvaLin.Core.Framework.Layout.Popup.Button
{
    public enum PopupClosingStrategy
    {

        DontClose,
        CloseBeforeAction,
        CloseAfterAction

    }
}
