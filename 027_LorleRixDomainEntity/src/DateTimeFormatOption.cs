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
        
        Duration = 1 << 13
    }
}
