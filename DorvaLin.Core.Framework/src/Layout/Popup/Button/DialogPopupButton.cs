/*
 * Base view model for popup buttons: subclasses supply the command and button type, the caption is
 * fixed at construction, and Popup, which their commands close, is set from outside.
 */
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.Core.Framework.Layout.Popup.Button
{
    public abstract class DialogPopupButton : BaseViewModel
    {
        public abstract ICommand ExecuteCommand { get; }
        public abstract DialogPopupButtonType ButtonType { get; }
        
        public virtual string Caption { get; }
        public PopupViewModel Popup { get; set; }
        public virtual bool Enabled { get; set; } = true;

        protected DialogPopupButton(string caption)
        {
            Caption = caption;
        }
    }
}
