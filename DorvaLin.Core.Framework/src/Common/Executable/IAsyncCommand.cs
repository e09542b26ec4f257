/*
 * Command that also offers an awaitable ExecuteAsync taking an untyped parameter.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace DorvaLin.Core.Framework.Common.Executable
{
    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync(object parameter);
    }
}
