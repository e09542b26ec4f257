/*
 * Popup button that runs a synchronous action and, depending on the closing strategy, closes its
 * popup before or after the action or leaves it open, which is the default.
 */
using System;
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.Framework.Layout.Popup.Button
{
    public class PopupActionButtonViewModel : PopupButtonViewModel
    {
        public override ICommand ExecuteCommand { get; }
        
        public override PopupButtonType ButtonType { get; }

        public PopupActionButtonViewModel(string caption, PopupButtonType buttonType, Action action, PopupClosingStrategy closingStrategy = PopupClosingStrategy.DontClose) : base(caption)
        {
            ButtonType = buttonType;
            ExecuteCommand = new SimpleCommand(() =>
            {
                if (closingStrategy == PopupClosingStrategy.CloseBeforeAction)
                {
                    // Popup is null until the button is attached to a popup, and in that case
                    // closing is skipped.
                    Popup?.Close();
                }
                
                // If the action throws, a close after the action never happens and the popup stays
                // open.
                action.Invoke();
                
                if (closingStrategy == PopupClosingStrategy.CloseAfterAction)
                {
                    Popup?.Close();
                }
            });
        }
    }
}
