/*
 * Keeps an object's start, end and optional duration fields consistent while it is being edited.
 * When the object is set, the backend handler supplies the interval field names, and value-changed
 * handlers are subscribed, provided both fields are DateTime fields and the type is not excluded.
 * Changing the start shifts the end by the previous span. Changing the end can pull the start back
 * and recomputes the duration. Changing the duration recomputes the end. All writes go through
 * SetCalculatedFieldValue, whose flag stops the handlers from reacting to the listener's own
 * changes.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Duration;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend.Services.Dates;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListenerForAllObjectTypeNames(EditingOnly = true)]
    public class EndDateCalculationListener : CoreDataObjectListenerBase
    {
        private readonly IBackendDateTimeHandler _backendDateTimeHandler;
        private readonly IDurationConverter _durationConverter;

        /// <summary>
        /// Cached on first registration; the null checks below mean each handler is subscribed at
        /// most once per listener instance.
        /// </summary>
        private ICoreField _startField;
        private ICoreField _endField;
        private ICoreField _durationField;

        /// <summary>
        /// True only while the listener is writing a calculated value, so the ValueChanged events
        /// raised by that write return immediately instead of cascading.
        /// </summary>
        private bool _settingCalculatedValue;

        /// <summary>
        /// Object types that never get these handlers.
        /// </summary>
        private static readonly ISet<ObjectTypeName> DisabledObjectTypeNames = new HashSet<ObjectTypeName>
        {
            ObjectTypeNames.Appointment,
            ObjectTypeNames.Holiday,
            ObjectTypeNames.Opportunity,
            ObjectTypeNames.PhoneCall,
            ObjectTypeNames.Project,
            ObjectTypeNames.Task,
            ObjectTypeNames.TimeRecord,
            ObjectTypeNames.Todo
        };

        public EndDateCalculationListener(IBackendDateTimeHandler backendDateTimeHandler,
            IDurationConverter durationConverter)
        {
            _backendDateTimeHandler = backendDateTimeHandler;
            _durationConverter = durationConverter;
        }

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            RegisterToTimeFieldChanges(coreDataObject);
        }

        private void RegisterToTimeFieldChanges(ICoreDataObject coreDataObject)
        {
            if (DisabledObjectTypeNames.Contains(coreDataObject.ObjectTypeName))
            {
                return;
            }

            // Types without interval fields, or whose start or end field is not a DateTime field,
            // get no handlers at all.
            IntervalFields intervalFields = _backendDateTimeHandler.GetIntervalFields(coreDataObject.ObjectTypeName);

            if (intervalFields == null || !IsDateTimeField(coreDataObject, intervalFields.StartFieldName) ||
                !IsDateTimeField(coreDataObject, intervalFields.EndFieldName))
            {
                return;
            }

            if (_startField == null)
            {
                _startField = coreDataObject[intervalFields.StartFieldName];
                _startField.ValueChanged += StartFieldOnValueChanged;
            }

            if (_endField == null)
            {
                _endField = coreDataObject[intervalFields.EndFieldName];
                _endField.ValueChanged += EndFieldOnValueChanged;
            }

            // The duration handler is added only when a field named Duration exists and its
            // definition is a duration field; otherwise _durationField stays null and end changes
            // skip the duration update.
            if (HasDurationField(coreDataObject, FieldNames.Duration) && _durationField == null)
            {
                _durationField = coreDataObject[FieldNames.Duration];
                _durationField.ValueChanged += DurationFieldOnValueChanged;
            }
        }

        private bool IsDateTimeField(ICoreDataObject coreDataObject, FieldName fieldName)
        {
            return coreDataObject.ObjectTypeDefinition.Fields.TryGetValue(fieldName, out FieldDefinition definition) &&
                   definition.FieldType == FieldType.DateTime;
        }

        private bool HasDurationField(ICoreDataObject coreDataObject, FieldName fieldName)
        {
            if (!coreDataObject.ObjectTypeDefinition.Fields.TryGetValue(fieldName, out FieldDefinition definition))
            {
                return false;
            }

            return definition.IsDurationField();
        }

        private void StartFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // Batched changes and changes without an old value are ignored, since the shift needs
            // the previous start.
            if (_settingCalculatedValue || eventArgs.Batched || !eventArgs.HasOldValue)
            {
                return;
            }

            DateTime? oldStart = eventArgs.GetOldValue<DateTime?>();
            DateTime? newStart = _startField.GetValue<DateTime?>();
            DateTime? end = _endField.GetValue<DateTime?>();

            if (!oldStart.HasValue || !newStart.HasValue || !end.HasValue)
            {
                return;
            }

            // The span is taken from the old start to the current end. Example: start 09:00 to
            // 11:00 with end 10:00 gives a one-hour span, so the new end is 12:00.
            TimeSpan timeSpan = end.Value - oldStart.Value;
            DateTime? newEnd = newStart.Value + timeSpan;

            SetCalculatedFieldValue(_endField, newEnd);
        }

        private void EndFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            if (_settingCalculatedValue || eventArgs.Batched || !eventArgs.HasOldValue)
            {
                return;
            }

            DateTime? oldEnd = eventArgs.GetOldValue<DateTime?>();
            DateTime? newEnd = _endField.GetValue<DateTime?>();
            DateTime? start = _startField.GetValue<DateTime?>();

            // A missing old end is allowed here; CalculateStartTimeFromNewEndTime handles it.
            if (!newEnd.HasValue || !start.HasValue)
            {
                return;
            }

            DateTime newStart = CalculateStartTimeFromNewEndTime(oldEnd, newEnd.Value, start.Value);
            // Start is written only when it actually moves, so no change event is raised for an
            // unchanged value.
            if (newStart != start)
            {
                SetCalculatedFieldValue(_startField, (DateTime?) newStart);
            }

            if (_durationField == null)
            {
                return;
            }

            // The duration is derived from the final interval, after any start adjustment. A null
            // stored duration always compares unequal, so it gets filled.
            double? oldDuration = _durationField.GetValue<double?>();
            double newDuration = CalculateNewDurationFromTimeSpan(newEnd.Value - newStart);
            if (newDuration != oldDuration)
            {
                SetCalculatedFieldValue(_durationField, (double?) newDuration);
            }
        }

        private void DurationFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            if (_settingCalculatedValue || eventArgs.Batched || !eventArgs.HasOldValue)
            {
                return;
            }

            // The event fires after the change, so this reads the new duration despite its name;
            // null or negative durations are ignored.
            DateTime? start = _startField.GetValue<DateTime?>();
            double? oldDuration = _durationField.GetValue<double?>();

            if (!start.HasValue || !oldDuration.HasValue || oldDuration < 0)
            {
                return;
            }

            DateTime? newEnd = start + CalculateNewTimeSpanFromDuration(oldDuration.Value);
            // Converting the resulting span back gives the duration the end actually represents,
            // which can differ slightly from the typed value because of conversion.
            double newDuration = CalculateNewDurationFromTimeSpan(newEnd.Value - start.Value);

            // This prevents a rounding error in the duration which would trigger an additional change in the calculation of Start.
            SetCalculatedFieldValue(_endField, newEnd);

            // This check is used to prevent infinite recursion caused by the conversion error in the end/duration calculation.
            if (Math.Abs(newDuration - oldDuration.Value) >= TimeSpan.FromSeconds(1).TotalDays)
            {
                // The threshold is one second expressed in days (1/86400, about 0.0000116), so
                // smaller round-trip differences leave the typed duration as entered.
                SetCalculatedFieldValue(_durationField, (double?) newDuration);
            }
        }

        private TimeSpan CalculateNewTimeSpanFromDuration(double duration)
        {
            // This relies on _durationField being set, and the conversion depends on that field's
            // definition.
            return _durationConverter.DurationToTimeSpan(duration, _durationField.Definition);
        }

        private double CalculateNewDurationFromTimeSpan(TimeSpan timeSpan)
        {
            return _durationConverter.TimeSpanToDuration(timeSpan, _durationField.Definition);
        }

        /// <summary>
        /// Rules: an end after the start keeps the start. An end at or before the start with no
        /// previous end moves the start onto the new end. Otherwise the previous interval length is
        /// preserved.
        /// </summary>
        private DateTime CalculateStartTimeFromNewEndTime(DateTime? oldEnd, DateTime newEnd, DateTime start)
        {
            if (newEnd > start)
            {
                return start;
            }

            if (!oldEnd.HasValue)
            {
                return newEnd;
            }

            return CalculateStartTimeFromNewEndTimeSetToOrEarlierThanStartTime(oldEnd.Value, newEnd, start);
        }

        /// <summary>
        /// Example: start 10:00 and old end 11:00; a new end of 09:30 gives a start of 08:30. A new
        /// end of exactly 10:00 keeps the start at 10:00, leaving a zero-length interval.
        /// </summary>
        private DateTime CalculateStartTimeFromNewEndTimeSetToOrEarlierThanStartTime(DateTime oldEnd, DateTime newEnd,
            DateTime start)
        {
            if (newEnd != start)
            {
                return newEnd - (oldEnd - start);
            }

            return start;
        }

        private void SetCalculatedFieldValue<T>(ICoreField coreField, T value)
        {
            // The finally block clears the flag even when SetValue throws, so later user edits are
            // still handled.
            try
            {
                _settingCalculatedValue = true;
                coreField.SetValue(value);
            }
            finally
            {
                _settingCalculatedValue = false;
            }
        }
    }
}
