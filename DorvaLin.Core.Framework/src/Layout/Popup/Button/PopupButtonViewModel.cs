using System.Windows.Input;

using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.Core.Framework.Layout.Popup.Button
{
    /// <summary>
    /// Base for buttons shown in a popup. The popup sets Popup so that the button's command can
    /// close it.
    /// </summary>
    public abstract class PopupButtonViewModel : BaseViewModel
    {
        /// <summary>
        /// The command to execute when the button is pressed.
        /// </summary>
        public abstract ICommand ExecuteCommand { get; }

        /// <summary>
        /// The semantic type of the button. This will determine the color and position of the button.
        /// </summary>
        public abstract PopupButtonType ButtonType { get; }

        /// <summary>
        /// The <see cref="PopupViewModel"/> the button belongs to.
        /// </summary>
        public PopupViewModel Popup { get; set; }

        /// <summary>
        /// The text to display on the button.
        /// </summary>
        public virtual string Caption { get; }

        /// <summary>
        /// Determines whether the button needs to be enabled.
        /// </summary>
        public virtual bool Enabled { get; set; } = true;

        /// <summary>
        /// Caption is fixed at construction because it has no setter.
        /// </summary>
        protected PopupButtonViewModel(string caption)
        {
            Caption = caption;
        }
    }
}
