/*
 * Typed command that can also be awaited through ExecuteAsync(T), next to its inherited untyped
 * and typed forms.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace DorvaLin.Core.Framework.Common.Executable
{
    public interface IAsyncCommand<in T> : IAsyncCommand, ICommand, ICommand<T>
    {
        Task ExecuteAsync(T parameter);
    }
}
