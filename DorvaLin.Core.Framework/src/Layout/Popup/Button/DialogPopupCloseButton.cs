/*
 * Button whose only job is to close its popup; its caption is Strings.DialogCancel unless one is
 * given, and its type is always Negative.
 */
using System.Windows.Input;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.Framework.Layout.Popup.Button
{
    public class DialogPopupCloseButton : DialogPopupButton
    {
        /// <summary>
        /// Each read builds a new SimpleCommand, and that command does nothing while Popup is
        /// unset.
        /// </summary>
        public override ICommand ExecuteCommand => new SimpleCommand(Execute);
        public override DialogPopupButtonType ButtonType => DialogPopupButtonType.Negative;

        public DialogPopupCloseButton()
            : base(Strings.DialogCancel)
        {
        }

        public DialogPopupCloseButton(string caption)
            : base(caption)
        {
        }

        private void Execute()
        {
            Popup?.Close();
        }
    }
}
