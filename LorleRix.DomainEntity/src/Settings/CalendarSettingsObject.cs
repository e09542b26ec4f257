/*
 * Fixed working hours, 8 to 17, with no setters.
 */
namespace LorleRix.DomainEntity.Settings
{
    public class CalendarSettingsObject
    {
        public int StartWorkingHour { get; } = 8;

        public int EndWorkingHour { get; } = 17;
    }
}
