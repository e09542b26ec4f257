namespace DorvaLin.Core.Storage.Common.Backend
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading.Tasks;

    using VelreRa.Storage;

    using JetBrains.Annotations;

    using LorleRix.Backend;
    using LorleRix.DomainEntity;
    using LorleRix.DomainEntity.Crafty;
    using LorleRix.DomainEntity.Crafty.Settings;
    using LorleRix.DomainEntity.Query;
    using LorleRix.DomainEntity.Tagging;
    using System.Threading;

    /// <summary>
    ///     Base calss for all backend decorators. All methods forward to the <see cref="CombinedBackend" /> result.
    /// </summary>
    public abstract partial class CombinedBackendDecorator : IBackend, ICommonBackend, IMetadataBackend
    {
        #region Public Methods and Operators

        /// <summary>
        ///     Get the duration of a calendar from the given start date to the
        ///     given end date (i.e. the number of users on calendar leave multiplied by the
        ///     duration of their working week) in that period plus a list of events (i.e. public
        ///     holidays) and which users have leave during the period.
        /// </summary>
        /// <param name="startDate">The start date</param>
        /// <param name="endDate">The end date</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The calendar duration for the period.</returns>
        [JetBrains.Annotations.NotNull]
        public async Task<CalendarDuration> GetDurationForCalendarPeriod(DateTime startDate, DateTime endDate, [CanBeNull]CancellationToken? cancellationToken)
        {
            // The start and end dates are forwarded with their DateTimeKind unchanged. An end date
            // earlier than the start date is not rejected here.
            return
                await
                this.CombinedBackend.GetDurationForCalendarPeriod(startDate, endDate, cancellationToken);
        }
        #endregion
    }
}
