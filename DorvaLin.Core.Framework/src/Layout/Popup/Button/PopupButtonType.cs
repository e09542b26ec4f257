/*
 * The three roles a popup button can take.
 */
namespace DorvaLin.Core.Framework.Layout.Popup.Button {
    public enum PopupButtonType {
        Positive,
        Neutral,
        Negative,
    }
}
