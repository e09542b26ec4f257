/*
 * One parameterless Report call, with no result.
 */
namespace DorvaLin.CrossApp.Core.Services
{
    public interface IEnvironmentReporter
    {
        void Report();
    }
}
