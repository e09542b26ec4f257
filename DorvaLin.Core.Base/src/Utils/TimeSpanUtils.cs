using System;

namespace DorvaLin.Core.Base.Utils
{
    /// <summary>
    /// Rounding of durations to a step, as DateTimeUtils.Ceil does for points in time.
    /// </summary>
    public static class TimeSpanUtils
    {
        /// <summary>
        /// Rounds up to the next multiple of the step; a value on a boundary stays, a zero step changes nothing.
        /// </summary>
        public static TimeSpan Ceiling(this TimeSpan timeSpan, TimeSpan step)
        {
            if (step.Ticks == 0L)
            {
                return timeSpan;
            }

            return TimeSpan.FromTicks((timeSpan.Ticks + step.Ticks - 1) / step.Ticks * step.Ticks);
        }
    }
}
