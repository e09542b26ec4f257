/*
 * Loads mass data of one object type for a set of user ids over the days from a start day to an
 * end day.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.DataSources
{
    public interface ICalendarDataSource
    {
        ObjectTypeName ObjectTypeName { get; }

        Task<ICoreMassData> GetForIntervalAsync(IEnumerable<int> userIdList, DateTime startDayOfInterval, DateTime endDayOfInterval);
    }
}
