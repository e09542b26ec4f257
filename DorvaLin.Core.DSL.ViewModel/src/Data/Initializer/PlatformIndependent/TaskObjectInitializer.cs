/*
 * Gives a new task a one-day span: it starts today, ends one day later, and has a duration
 * matching that day.
 */
using VelreRa.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Duration;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using LorleRix.DomainEntity;
using System;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent
{
    /// <summary>
    /// Represents a initializer for a data object whose DataDefinition.ObjectType is <see cref="ObjectType.Task"/>.
    /// </summary>
    public sealed class TaskObjectInitializer : ObjectTypeInitializerBase
    {
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        private readonly IDurationConverter _durationConverter;

        public TaskObjectInitializer(IDateTimeInfoProvider dateTimeInfoProvider,
            IDurationConverter durationConverter)
        {
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _durationConverter = durationConverter;
        }

        protected override void SetDefaultValuesFor(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            // The same one-day span drives both the end date and the duration. End minus start
            // therefore always equals the stored duration, for example a start at today's midnight
            // and an end at the next midnight.
            DateTime today = _dateTimeInfoProvider.Today;
            var timeSpan = TimeSpan.FromDays(1);
            coreDataObject[(FieldName)"START_DT"].SetValue(today);
            coreDataObject[(FieldName)"END_DT"].SetValue(today + timeSpan);
            // All three fields are written directly with SetValue, without right checks and
            // without calling the base method.
            ICoreField durationField = coreDataObject[(FieldName)"DURATION"];
            durationField.SetValue(_durationConverter.TimeSpanToDuration(timeSpan, durationField.Definition));
        }
    }
}
