/*
 * Popup button of negative type that closes its popup; it uses the dialog-cancel string as its
 * caption unless a caption is given.
 */
using System.Windows.Input;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.Framework.Layout.Popup.Button
{
    public class PopupCloseButtonViewModel : PopupButtonViewModel
    {
        /// <summary>
        /// Expression-bodied, so each access creates a new command.
        /// </summary>
        public override ICommand ExecuteCommand => new SimpleCommand(Execute);

        public override PopupButtonType ButtonType => PopupButtonType.Negative;

        public PopupCloseButtonViewModel() : base(Strings.DialogCancel)
        {
        }

        public PopupCloseButtonViewModel(string caption) : base(caption)
        {
        }

        private void Execute()
        {
            Popup?.Close();
        }
    }
}
