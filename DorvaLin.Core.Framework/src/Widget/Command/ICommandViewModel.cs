/*
 * A widget bound to one command, which executes asynchronously and yields a command result.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Command.Result;

namespace DorvaLin.Core.Framework.Widget.Command {
    public interface ICommandViewModel : IWidgetViewModel {

        Task<CommandResult> ExecuteAsync();
    }
}
