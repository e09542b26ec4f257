namespace LorleRix.DomainEntity
{
    using System;

    /// <summary>
    /// Values start at bit 6 rather than 1, so keep the existing bits when adding options.
    /// </summary>
    [Flags]
    public enum DateTimeFormatOption
    {
        NoSeconds = 1 << 6,
        
        DateOnly = 1 << 9,
        
        DateWithoutYear = 1 << 10,
        
        Complete = 1 << 11,
        
        TimeOnly = 1 << 12,
        
        Duration = 1 << 13,

        /// <summary>
        /// An end date that is a deadline (TodoObjectInitializer fills it with today). Its bit is not in the
        /// server's precision values known here, so no field definition carries it yet.
        /// </summary>
        Deadline = 1 << 14
    }
}
