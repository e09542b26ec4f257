/*
 * Proposes a start and end for a new event. The current time from the injected provider, with
 * seconds cut off, is passed to Ceil with a 30-minute step, and the end is set 30 minutes after
 * that start.
 */
using System;
using VelreRa.Util;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld
{
    public sealed class GwEventObjectInitializer : ObjectTypeInitializerBase
    {
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

        public GwEventObjectInitializer(
            IDateTimeInfoProvider dateTimeInfoProvider)
        {
            _dateTimeInfoProvider = dateTimeInfoProvider;
        }

        protected override void SetDefaultValuesFor(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            // If Ceil rounds up to the next half hour, 10:07:45 becomes 10:07:00 and then 10:30,
            // and End becomes 11:00.
            var roundedUpInitialDurationStart = TruncateSeconds(_dateTimeInfoProvider.Now).Ceil(TimeSpan.FromMinutes(30));

            CheckRightAndSetValue(coreDataObject, FieldNames.Event.Start, roundedUpInitialDurationStart);
            CheckRightAndSetValue(coreDataObject, FieldNames.Event.End, roundedUpInitialDurationStart.AddMinutes(30));
        }

        private static DateTime TruncateSeconds(DateTime dateTime)
        {
            // Seconds and all finer ticks are dropped, while the original Kind is kept.
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, 0, dateTime.Kind);
        }
    }
}
