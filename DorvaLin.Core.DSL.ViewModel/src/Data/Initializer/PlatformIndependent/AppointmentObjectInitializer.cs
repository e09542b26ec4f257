/*
 * Gives a new appointment a start time taken from the provider's current time, passed through Ceil
 * with a 30-minute span. The end time is exactly one such span later, so every new appointment
 * starts with a 30-minute length.
 */
using System;
using VelreRa.Util;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent
{
    public class AppointmentObjectInitializer : ObjectTypeInitializerBase
    {
        /// <summary>
        /// Serves both as the span that aligns the start and as the default length of the
        /// appointment.
        /// </summary>
        private const int MINUTE_PRECISION = 30;

        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

        public AppointmentObjectInitializer(IDateTimeInfoProvider dateTimeInfoProvider)
        {
            _dateTimeInfoProvider = dateTimeInfoProvider;
        }

        protected override void SetDefaultValuesFor(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            var start = _dateTimeInfoProvider.Now.Ceil(TimeSpan.FromMinutes(MINUTE_PRECISION));
            var duration = TimeSpan.FromMinutes(MINUTE_PRECISION);

            coreDataObject[(FieldName)"START_DT"].SetValue(start);

            coreDataObject[(FieldName)"END_DT"].SetValue(start + duration);
        }
    }
}
