/*
 * Popup button that awaits an asynchronous action, passing it the owning popup. As the closing
 * strategy selects, it closes that popup before the action starts or after the action's task
 * completes.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.Framework.Layout.Popup.Button
{
    public class PopupAsyncActionButtonViewModel : PopupButtonViewModel
    {
        public override ICommand ExecuteCommand { get; }
        
        public override PopupButtonType ButtonType { get; }

        public PopupAsyncActionButtonViewModel(string caption, PopupButtonType buttonType, Func<PopupViewModel, Task> asyncAction, PopupClosingStrategy closingStrategy = PopupClosingStrategy.DontClose) : base(caption)
        {
            ButtonType = buttonType;
            ExecuteCommand = new AsyncCommand(async () =>
            {
                if (closingStrategy == PopupClosingStrategy.CloseBeforeAction)
                {
                    Popup?.Close();
                }
                
                // The popup is passed even when CloseBeforeAction has just closed it; a faulted
                // task skips the close that follows.
                await asyncAction.Invoke(Popup);

                if (closingStrategy == PopupClosingStrategy.CloseAfterAction)
                {
                    Popup?.Close();
                }
            });
        }
    }
}
