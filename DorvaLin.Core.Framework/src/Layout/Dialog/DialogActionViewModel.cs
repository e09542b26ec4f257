/*
 * Holds one dialog button: its label, the command it runs and the DialogResult it stands for; a
 * null label or command becomes an empty string or a no-op command.
 */
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.Framework.Layout.Dialog
{
    public class DialogActionViewModel
    {
        public string Label { get; }
        public ICommand Command { get; }
        public DialogResult Result { get; }

        public DialogActionViewModel(string label, ICommand command, DialogResult result)
        {
            Label = label ?? string.Empty;
            Command = command ?? new SimpleCommand(() => { });
            Result = result;
        }
    }
}
