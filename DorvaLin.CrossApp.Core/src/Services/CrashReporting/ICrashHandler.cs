/*
 * One asynchronous StartAsync call that starts crash handling.
 */
using System.Threading.Tasks;

namespace DorvaLin.CrossApp.Core.Services.CrashReporting
{
    public interface ICrashHandler
    {
        Task StartAsync();
    }
}
