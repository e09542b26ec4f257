using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Executable
{
    /// <summary>
    /// A labeled command over an asynchronous command, so callers can wait for it.
    /// </summary>
    public class LabeledAsyncCommand : LabeledCommand, IAsyncCommand
    {
        private readonly IAsyncCommand _asyncCommand;

        public LabeledAsyncCommand(string label, IAsyncCommand command) : base(label, command)
        {
            _asyncCommand = command;
        }

        public Task ExecuteAsync(object parameter)
        {
            return _asyncCommand?.ExecuteAsync(parameter) ?? Task.CompletedTask;
        }
    }
}
