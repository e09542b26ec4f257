/*
 * Adds a typed Execute(T) overload to the standard ICommand; T is contravariant, so an
 * ICommand<object> can serve where an ICommand<string> is wanted.
 */
using System.Windows.Input;

namespace DorvaLin.Core.Framework.Common.Executable
{
    public interface ICommand<in T> : ICommand
    {
        void Execute(T parameter);
    }
}
