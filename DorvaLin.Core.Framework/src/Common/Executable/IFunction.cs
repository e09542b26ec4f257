/*
 * Parameterless function returning T; T is covariant, so an IFunction<string> can serve where an
 * IFunction<object> is wanted.
 */
namespace DorvaLin.Core.Framework.Common.Executable
{
    public interface IFunction<out T>
    {
        T Execute();
    }
}
