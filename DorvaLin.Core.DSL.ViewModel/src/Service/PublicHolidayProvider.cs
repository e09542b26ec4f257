/*
 * Forwards both interval bounds unchanged to the injected backend and hands back its task, with no
 * checks, ordering of bounds or caching here.
 */
using System;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    /// <summary>
    /// Reads the public holidays of an interval from the backend.
    /// </summary>
    public class PublicHolidayProvider : IPublicHolidayProvider
    {
        private readonly IBackend _backend;

        public PublicHolidayProvider(IBackend backend)
        {
            _backend = backend;
        }

        public Task<PublicHolidayCollection> GetPublicHolidaysAsync(DateTime intervalStart, DateTime intervalEnd)
        {
            // The backend task is returned without awaiting, so a failure stored in it reaches the
            // caller only when that caller awaits.
            return _backend.GetPublicHolidays(intervalStart, intervalEnd);
        }
    }
}
