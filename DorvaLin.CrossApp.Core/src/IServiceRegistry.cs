/*
 * Declares an internal Initialize member, callable only within this assembly.
 */
namespace DorvaLin.CrossApp.Core
{
    public interface IServiceRegistry
    {
        internal void Initialize();
    }
}
