/*
 * Sets up crash reporting asynchronously, without parameters.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Service.CrashReporting
{
    public interface ICrashHandler
    {
        Task SetupCrashReporting();
    }
}
