using System.Windows.Input;

namespace DorvaLin.Core.Framework.Layout.Popup.Button
{
    /// <summary>
    /// Button that runs a given command as is. It never closes the popup itself, so the command has
    /// to close it when needed.
    /// </summary>
    public class PopupCommandButtonViewModel : PopupButtonViewModel
    {
        /// <summary>
        /// The command to execute when the Button is pressed.
        /// </summary>
        public override ICommand ExecuteCommand { get; }

        /// <summary>
        /// The semantic type of the Button. This influences the color and position of the Button
        /// </summary>
        public override PopupButtonType ButtonType { get; }

        /// <summary>
        /// Creates a new instance of <see cref="PopupCommandButtonViewModel"/>.
        /// </summary>
        /// <param name="caption">The text to display on the button</param>
        /// <param name="buttonType">The semantic type of the button</param>
        /// <param name="command">The command to be executed when the button is pressed</param>
        public PopupCommandButtonViewModel(string caption, PopupButtonType buttonType, ICommand command) : base(caption)
        {
            ButtonType = buttonType;
            ExecuteCommand = command;
        }
    }
}
