/*
 * Sets the public holiday download range: ten years back and ten forward.
 */
namespace LorleRix.DomainEntity
{
    public class PublicHolidayDownloadDefaultInterval
    {
        public const int DownloadPublicHolidaysYearsBack = 10;
        public const int DownloadPublicHolidaysYearsForward = 10;
    }
}
