/*
 * Creates ITimer instances that run an action, and AsyncTimer objects set up only through their
 * Repeated and TimerInterval properties.
 */
using System;

namespace VelreRa.Util
{
    public class TimerFactory : ITimerFactory
    {
        public ITimer CreateTimer(Action timerAction, int tickIntervalInMilliSec, bool repeated)
        {
            return new Timer(timerAction, tickIntervalInMilliSec, repeated);
        }

        public IAsyncTimer CreateAsyncTimer(int intervalInMilliSec, bool repeated)
        {
            return new AsyncTimer
            {
                Repeated = repeated,
                TimerInterval = intervalInMilliSec
            };
        }
    }
}
