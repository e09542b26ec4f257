/*
 * Creates timers that run a given action, or async timers whose actions are attached afterwards.
 */
using System;

namespace VelreRa.Util
{
	public interface ITimerFactory
	{
		ITimer CreateTimer(Action timerAction, int tickIntervalInMilliSec, bool repeated);
		IAsyncTimer CreateAsyncTimer(int tickIntervalInMilliSec, bool repeated);
	}
}
