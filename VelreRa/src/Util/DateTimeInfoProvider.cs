using System;

namespace VelreRa.Util
{
    /// <summary>
    /// Default implementation of the IDateTimeInfoProvider interface
    /// (based on DateTime.Today / Now / Now.TimeOfDay)
    /// </summary>
    public class DateTimeInfoProvider : IDateTimeInfoProvider
    {
        /// <summary>
        /// Returns the current time at 00:00.
        /// </summary>
        public DateTime Today => DateTime.Today;

        /// <summary>
        /// Returns the current time including hours, seconds, milliseconds.
        /// </summary>
        public DateTime Now => DateTime.Now;

        /// <summary>
        /// Returns the current time as a Timespan object comprising only the hours, seconds and milliseconds
        /// since midnight.
        /// </summary>
        public TimeSpan TimeOfDay => DateTime.Now.TimeOfDay;
    }
}
