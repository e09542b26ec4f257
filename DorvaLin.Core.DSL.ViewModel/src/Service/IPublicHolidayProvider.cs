/*
 * Fetches the public holidays that fall within a start and end date interval.
 */
using LorleRix.DomainEntity;
using System;
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    public interface IPublicHolidayProvider
    {
        Task<PublicHolidayCollection> GetPublicHolidaysAsync(DateTime intervalStart, DateTime intervalEnd);
    }
}
