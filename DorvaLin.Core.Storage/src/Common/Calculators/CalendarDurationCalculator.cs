using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using DorvaLin.Core.Storage.Metadata.Loading;

using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common.Calculators
{
    public class CalendarDurationCalculator : ICalendarDurationCalculator
    {
        private readonly IMetadataLoaderRepository _metadataLoaderRepository;

        public CalendarDurationCalculator(IMetadataLoaderRepository metadataLoaderRepository)
        {
            _metadataLoaderRepository = metadataLoaderRepository;
        }

        public async Task<TimeSpan> CalculateAsync(DateTime start, DateTime end)
        {
            var startLocal = start.ToLocalTime();
            var endLocal = end.ToLocalTime();

            var publicHolidaysOnWeekdays = await GetPublicHolidaysOnWeekdaysAsync(startLocal, endLocal);

            return Calculate(startLocal, endLocal, publicHolidaysOnWeekdays);
        }

        private TimeSpan Calculate(DateTime start, DateTime end, ISet<DateTime> publicHolidaysOnWeekdays)
        {
            // Holidays are compared by calendar date only, so the set must hold dates with no time
            // part.
            bool IsOnWorkingDay(DateTime datetime) => !IsOnWeekend(datetime) && !publicHolidaysOnWeekdays.Contains(datetime.Date);

            if (end <= start)
            {
                return TimeSpan.Zero;
            }

            // Within a single day the span counts only when that day is a working day.
            if (start.Date == end.Date)
            {
                return IsOnWorkingDay(start)
                    ? end - start
                    : TimeSpan.Zero;
            }

            var result = TimeSpan.Zero;

            if (IsOnWorkingDay(start))
            {
                // First day counts from start to midnight, e.g. 18:00 gives 6 hours.
                result += TimeSpan.FromDays(1) - start.TimeOfDay;
            }

            if (IsOnWorkingDay(end))
            {
                result += end.TimeOfDay;
            }

            var workingDay = start.Date;

            // Days strictly between the two dates are counted whole; e.g. Monday 18:00 to
            // Wednesday 09:00 gives 6 h + 24 h + 9 h = 39 h when all three are working days.
            var numberOfDays = (int)(end.Date - workingDay).TotalDays;

            for (var j = 1; j < numberOfDays; j++)
            {
                var day = workingDay.AddDays(j);

                if (IsOnWorkingDay(day))
                {
                    result += TimeSpan.FromDays(1);
                }
            }

            return result;
        }

        private async Task<ISet<DateTime>> GetPublicHolidaysOnWeekdaysAsync(DateTime start, DateTime end)
        {
            var publicHolidays = await GetPublicHolidaysAsync(start, end);

            // Holidays falling on a weekend are dropped, since weekends are already skipped.
            return new HashSet<DateTime>(publicHolidays.Select(publicHoliday => publicHoliday.Date).Where(date => !IsOnWeekend(date)));
        }

        private async Task<PublicHolidayCollection> GetPublicHolidaysAsync(DateTime start, DateTime end)
        {
            try
            {
                return await _metadataLoaderRepository.PublicHolidays(start, end).GetAsync();
            }
            catch
            {
                // Any failure loading holidays surfaces as OfflineNotFoundException, with the
                // cause discarded.
                throw new OfflineNotFoundException();
            }
        }

        private bool IsOnWeekend(DateTime datetime) => datetime.DayOfWeek == DayOfWeek.Saturday || datetime.DayOfWeek == DayOfWeek.Sunday;
    }
}
