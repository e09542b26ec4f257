/*
 * Async counterpart of the action button: its command awaits a delegate that receives the button's
 * Popup, and closes that popup before the call, after the awaited task completes, or never,
 * according to the closing strategy.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.Framework.Layout.Popup.Button
{
    public class DialogPopupAsyncActionButton : DialogPopupButton
    {
        public override ICommand ExecuteCommand { get; }
        public override DialogPopupButtonType ButtonType { get; }

        public DialogPopupAsyncActionButton(string caption, DialogPopupButtonType buttonType, Func<PopupViewModel, Task> asyncAction, PopupClosingStrategy closingStrategy = PopupClosingStrategy.DontClose)
            : base(caption)
        {
            ButtonType = buttonType;
            ExecuteCommand = new AsyncCommand(async () =>
            {
                if (closingStrategy == PopupClosingStrategy.CloseBeforeAction)
                {
                    Popup?.Close();
                }
                // Popup is passed as it stands, so with CloseBeforeAction the delegate receives a
                // popup that is already closed, and it receives null when Popup was never set.
                await asyncAction(Popup);
                if (closingStrategy == PopupClosingStrategy.CloseAfterAction)
                {
                    Popup?.Close();
                }
            });
        }
    }
}
