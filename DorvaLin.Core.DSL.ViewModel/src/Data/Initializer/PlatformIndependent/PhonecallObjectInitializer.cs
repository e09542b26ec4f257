/*
 * Gives a new phone call a half-hour slot: it starts at the next half-hour boundary and its
 * duration field is filled to match. The class is abstract, so a platform subclass must derive
 * from it.
 */
using VelreRa.Util;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Duration;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using LorleRix.DomainEntity;
using System;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent
{
    /// <summary>
    /// Represents a initializer for a data object whose DataDefinition.ObjectType is <see cref="ObjectType.Phonecall"/>.
    /// </summary>
    /// <remarks>This type can be overridden to realize system specific initialization.</remarks>
    public abstract class PhonecallObjectInitializer : ObjectTypeInitializerBase
    {
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        private readonly IDurationConverter _durationConverter;

        /// <summary>
        /// Thirty minutes serves both as the rounding step for the start time and as the default
        /// call length.
        /// </summary>
        private const int MINUTE_PRECISION = 30;

        protected PhonecallObjectInitializer(
            IDateTimeInfoProvider dateTimeInfoProvider,
            IDurationConverter durationConverter)
        {
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _durationConverter = durationConverter;
        }
        protected override void SetDefaultValuesFor(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            base.SetDefaultValuesFor(coreDataObject, parentDataObject);
            // Ceil with a 30-minute span moves the current time up to a half-hour boundary. For
            // example, 10:07 becomes 10:30, and the end set below becomes 11:00.
            DateTime ceilCurrentTimeToHalfHour = _dateTimeInfoProvider.Now.Ceil(TimeSpan.FromMinutes(MINUTE_PRECISION));
            TimeSpan phonecallDefaultLength = TimeSpan.FromMinutes(MINUTE_PRECISION);
            CheckRightAndSetValue(coreDataObject, (FieldName)"START_DT", ceilCurrentTimeToHalfHour);
            CheckRightAndSetValue(coreDataObject, (FieldName)"END_DT", ceilCurrentTimeToHalfHour + phonecallDefaultLength);
            // The duration is converted with the field's own definition, so the stored value suits
            // that field's format. Unlike start and end, it is set without a right check.
            ICoreField durationField = coreDataObject[(FieldName)"DURATION"];
            durationField.SetValue(_durationConverter.TimeSpanToDuration(phonecallDefaultLength, durationField.Definition));
        }
    }
}
