/*
 * Per-object-type strategy that loads mass data for a list of user ids between a start day and an
 * end day of an interval.
 */
#pragma warning disable CS1591

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Service.Download.Strategy
{
    public interface IDownloadStrategy
    {
        ObjectTypeName ObjectTypeName { get; }

        Task<ICoreMassData> GetDataObjectListForIntervalAsync(IEnumerable<int> userIdList, DateTime startDayOfInterval,
            DateTime endDayOfInterval);
    }
}
