namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency.Rules
{
    using System;

    using DorvaLin.Core.DSL.Model.Data;
    using DorvaLin.Core.DSL.ViewModel.Data.Util;
    using DorvaLin.Core.Framework.Data;
    using DorvaLin.Core.Framework.Data.Formatting.Duration;
    using LorleRix.DomainEntity;


    /// <summary>
    /// Keeps start, end and duration in step while a record is edited, as EndDateCalculationListener does for the
    /// types it does not exclude. The three flags stand in the order of the three fields: an edited start moves the
    /// end by as much, an edited end moves the start by as much, an edited duration moves the start instead of the
    /// end. Without its flag an edited date leaves the other one where it is, unless it passes it; then the other
    /// date is put the default span away. The duration follows the dates where the type has it as a duration field.
    /// </summary>
    public class StartEndDurationDataObjectConsistencyRuleHandler : AbstractDataObjectConsistencyRule
    {
        private readonly IDurationConverter _durationConverter;
        private readonly FieldName _startFieldName;
        private readonly FieldName _endFieldName;
        private readonly FieldName _durationFieldName;
        private readonly FieldDefinition _durationFieldDefinition;
        private readonly TimeSpan _defaultSpan;
        private readonly bool _moveEndWithStart;
        private readonly bool _moveStartWithEnd;
        private readonly bool _moveStartWithDuration;


        public StartEndDurationDataObjectConsistencyRuleHandler(IDurationConverter durationConverter,
            IObjectTypeDefinition objectTypeDefinition, FieldName startFieldName, FieldName endFieldName,
            FieldName durationFieldName, TimeSpan? defaultSpan, bool moveEndWithStart, bool moveStartWithEnd,
            bool moveStartWithDuration)
            : base(startFieldName, endFieldName, durationFieldName)
        {
            _durationConverter = durationConverter;
            _startFieldName = startFieldName;
            _endFieldName = endFieldName;
            _durationFieldName = durationFieldName;
            _defaultSpan = defaultSpan ?? TimeSpan.Zero;
            _moveEndWithStart = moveEndWithStart;
            _moveStartWithEnd = moveStartWithEnd;
            _moveStartWithDuration = moveStartWithDuration;

            if (objectTypeDefinition.Fields.TryGetValue(durationFieldName, out FieldDefinition definition) && definition.IsDurationField())
            {
                _durationFieldDefinition = definition;
            }
        }


        protected override void OnChanged(CoreDataObjectFieldValuesChangedEventArgs eventArgs)
        {
            // As in EndDateCalculationListener, batched changes and changes without an old value (loading) are left alone.
            if (eventArgs.Batched || !(eventArgs is ValueChangedEventArgs valueChanged) || !valueChanged.HasOldValue)
            {
                return;
            }

            DateTime? start = CoreDataObject[_startFieldName].GetValue<DateTime?>();
            DateTime? end = CoreDataObject[_endFieldName].GetValue<DateTime?>();

            if (!start.HasValue || !end.HasValue)
            {
                return;
            }

            if (valueChanged.FieldName == _startFieldName)
            {
                DateTime? oldStart = valueChanged.GetOldValue<DateTime?>();
                // Start 10:00 to 11:00 with end 12:00 gives end 13:00.
                end = _moveEndWithStart && oldStart.HasValue ? end + (start - oldStart)
                    : end < start ? start + _defaultSpan : end;
                SetDate(_endFieldName, end);
                SetDuration(end.Value - start.Value);
            }
            else if (valueChanged.FieldName == _endFieldName)
            {
                DateTime? oldEnd = valueChanged.GetOldValue<DateTime?>();
                start = _moveStartWithEnd && oldEnd.HasValue ? start + (end - oldEnd)
                    : end < start ? end - _defaultSpan : start;
                SetDate(_startFieldName, start);
                SetDuration(end.Value - start.Value);
            }
            else if (_durationFieldDefinition != null)
            {
                double? duration = CoreDataObject[_durationFieldName].GetValue<double?>();

                // A negative or missing duration leaves the dates alone.
                if (!duration.HasValue || duration < 0)
                {
                    return;
                }

                TimeSpan timeSpan = _durationConverter.DurationToTimeSpan(duration.Value, _durationFieldDefinition);
                if (_moveStartWithDuration)
                {
                    SetDate(_startFieldName, end - timeSpan);
                }
                else
                {
                    SetDate(_endFieldName, start + timeSpan);
                }
            }
        }


        private void SetDate(FieldName fieldName, DateTime? value)
        {
            if (CoreDataObject[fieldName].GetValue<DateTime?>() != value)
            {
                CoreDataObject[fieldName].CheckRightAndSetValue(value);
            }
        }


        private void SetDuration(TimeSpan timeSpan)
        {
            if (_durationFieldDefinition == null)
            {
                return;
            }

            double duration = _durationConverter.TimeSpanToDuration(timeSpan, _durationFieldDefinition);
            // Written only when it differs by a second or more, so a conversion error changes nothing.
            double? oldDuration = CoreDataObject[_durationFieldName].GetValue<double?>();
            if (!oldDuration.HasValue || Math.Abs(duration - oldDuration.Value) >= TimeSpan.FromSeconds(1).TotalDays)
            {
                CoreDataObject[_durationFieldName].CheckRightAndSetValue((double?) duration);
            }
        }
    }
}
