/*
 * Crash handler that does nothing and completes at once.
 */
using System.Threading.Tasks;

namespace DorvaLin.CrossApp.Core.Services.CrashReporting
{
	public class NullCrashHandler : ICrashHandler
	{
		public Task StartAsync()
		{
			return Task.CompletedTask;
		}
	}
}
