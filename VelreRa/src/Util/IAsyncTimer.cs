/*
 * Timer whose tick work is done by async event handlers.
 */
using System;
using System.Threading.Tasks;

namespace VelreRa.Util
{
	public interface IAsyncTimer : ITimer
	{
		event Func<Task> TimerAction;

		int TimerInterval { get; set; }
		bool Repeated { get; set; }
	}
}
