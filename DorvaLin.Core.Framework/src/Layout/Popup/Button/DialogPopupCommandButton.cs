/*
 * Runs a command supplied by the caller, unchanged; unlike the action buttons it never closes the
 * popup itself, so the command must do that if it is needed.
 */
using System.Windows.Input;

namespace DorvaLin.Core.Framework.Layout.Popup.Button
{
    public class DialogPopupCommandButton : DialogPopupButton
    {
        public override ICommand ExecuteCommand { get; }
        public override DialogPopupButtonType ButtonType { get; }

        public DialogPopupCommandButton(string caption, DialogPopupButtonType buttonType, ICommand command)
            : base(caption)
        {
            ButtonType = buttonType;
            ExecuteCommand = command;
        }
    }
}
