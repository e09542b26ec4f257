/*
 * Wraps a plain Action in a popup button command that closes the button's popup before the action,
 * after it, or not at all, with DontClose as the default.
 */
using System;
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.Framework.Layout.Popup.Button
{
    public class DialogPopupActionButton : DialogPopupButton
    {
        public override ICommand ExecuteCommand { get; }
        public override DialogPopupButtonType ButtonType { get; }

        public DialogPopupActionButton(string caption, DialogPopupButtonType buttonType, Action action, PopupClosingStrategy closingStrategy = PopupClosingStrategy.DontClose)
            : base(caption)
        {
            ButtonType = buttonType;
            ExecuteCommand = new SimpleCommand(() =>
            {
                if (closingStrategy == PopupClosingStrategy.CloseBeforeAction)
                {
                    Popup?.Close();
                }
                // If the action throws, the CloseAfterAction branch is never reached and the popup
                // stays open; when Popup is unset, both Close calls do nothing.
                action();
                if (closingStrategy == PopupClosingStrategy.CloseAfterAction)
                {
                    Popup?.Close();
                }
            });
        }
    }
}
