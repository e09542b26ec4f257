/*
 * Keeps an appointment's start, end and duration in line with its whole-day flag. OnCreate caches
 * the start, end and whole-day fields, plus the duration field when the type defines one, and
 * subscribes to whole-day changes. When a data object is set, the start and end field types switch
 * between date-only and date-time; then either the current times of day are backed up (edit mode)
 * or the subclass's initial fix runs for a whole-day appointment, and subclasses fix times again
 * before save. Toggling the flag in edit mode moves the times to 00:00 and 23:59, or restores the
 * backed-up times, and recomputes the duration.
 */
using System;
using DorvaLin.Core.Base.Utils;
using VelreRa.Extensions;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Duration;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    public abstract class AppointmentWholeDayListenerBase : CoreDataObjectListenerBase
    {
        protected ICoreField StartField;
        protected ICoreField EndField;
        protected ICoreField WholeDayField;
        protected ICoreField DurationField;
        private ICoreDataObject _coreDataObject;
        /// <summary>
        /// Times of day saved before switching to whole day; restored on unset only when both are
        /// present.
        /// </summary>
        private TimeSpan? _normalStartTime;
        private TimeSpan? _normalEndTime;
        /// <summary>
        /// False until the first OnDataObjectSet, so that first call changes field types without
        /// raising value changes.
        /// </summary>
        private bool _dataObjectSet;
        /// <summary>
        /// Taken from the object in OnDataObjectSet; WholeDayValueChanged moves times only while it
        /// is true.
        /// </summary>
        private bool _isInEditMode;

        /// <summary>
        /// Must run before the other members, which use the cached fields without null checks;
        /// DurationField stays null when the type has no duration field.
        /// </summary>
        public override void OnCreate(ICoreDataObject coreDataObject)
        {
            _coreDataObject = coreDataObject;
            StartField = coreDataObject[FieldNames.Appointment.Start];
            EndField = coreDataObject[FieldNames.Appointment.End];
            WholeDayField = coreDataObject[FieldNames.Appointment.WholeDay];
            WholeDayField.ValueChanged += WholeDayValueChanged;
            if (HasDurationField(coreDataObject, FieldNames.Appointment.Duration))
            {
                DurationField = coreDataObject[FieldNames.Appointment.Duration];
            }
        }

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            // Read before the flag is set, so only the first call passes false to
            // UpdateDefinitionsForTimeFields.
            var objectWasPreviouslySet = _dataObjectSet;
            _dataObjectSet = true;
            UpdateDefinitionsForTimeFields(objectWasPreviouslySet);

            _isInEditMode = coreDataObject.IsEditingObject;
            var isWholeDayAppointment = IsWholeDayAppointment();
            // In edit mode no times are rewritten; a non-whole-day appointment has its current
            // times of day saved for a later unset of the flag.
            if (_isInEditMode)
            {
                if (!isWholeDayAppointment) // This work around makes sure to not overwrite the backup values with the time from a full day appointment
                {
                    BackupNormalTimeValues();
                }
                return;
            }
            // Outside edit mode a whole-day appointment gets the subclass's initial fix inside a
            // BatchChange.
            if (isWholeDayAppointment)
            {
                coreDataObject.BatchChange(() => { FixTimesForWholeDayAppointmentInitially(coreDataObject);});
            }
        }

        public override System.Threading.Tasks.Task OnBeforeSave(ICoreDataObject coreDataObject)
        {
            // Runs the subclass fix only for whole-day appointments, then defers to the base
            // implementation.
            if (IsWholeDayAppointment())
            {
                coreDataObject.BatchChange(() => { FixTimesForWholeDayAppointmentBeforeSave(coreDataObject); });
            }
            return base.OnBeforeSave(coreDataObject);
        }

        protected void FixStartTimeInitially()
        {
            MoveToMidnightSameDay(StartField);
        }

        /// <summary>
        /// Example: an end at 00:00 moves back to 23:59 of the day before, so it does not reach
        /// into that next day; an end at 14:30 moves to 23:59 of its own day.
        /// </summary>
        protected void FixEndTimeInitially()
        {
            if (IsFieldTimeAtMidnight(EndField))
            {
                MoveMidnightToPreviousDay2359(EndField);
                return;
            }
            MoveTo2359SameDay(EndField);
        }

        /// <summary>
        /// Field types are updated with change events every time; times are moved only in edit
        /// mode.
        /// </summary>
        protected virtual void WholeDayValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            UpdateDefinitionsForTimeFields(true);
            if (_isInEditMode)
            {
                _coreDataObject.BatchChange(UpdateTimesOnWholeDayChange);
            }
        }

        private void UpdateTimesOnWholeDayChange()
        {
            if (IsWholeDayAppointment())
            {
                UpdateTimesOnWholeDaySet();
                UpdateDurationOnWholeDaySet();
            }
            else
            {
                UpdateTimesOnWholeDayUnset();
                UpdateDurationOnWholeDayUnset();
            }
        }

        /// <summary>
        /// The backup comes first so it saves the times of day from before they are moved to 00:00
        /// and 23:59.
        /// </summary>
        private void UpdateTimesOnWholeDaySet()
        {
            BackupNormalTimeValues();
            MoveToMidnightSameDay(StartField);
            if (IsFieldTimeAtMidnight(EndField))
            {
                MoveMidnightToPreviousDay2359(EndField);
                return;
            }
            MoveTo2359SameDay(EndField);
        }

        /// <summary>
        /// Without a backup, the start is written back with its own value, and an end at 23:59
        /// moves to 00:00 of the next day.
        /// </summary>
        private void UpdateTimesOnWholeDayUnset()
        {
            if (HasBackedUpNormalTimeValues())
            {
                RestoreNormalTimeValues();
                return;
            }
            MarkFieldDirtyWithExistingTimeValue(StartField);
            if (IsFieldTimeAt2359(EndField))
            {
                Move2359ToNextMidnight(EndField);
            }
        }


        /// <summary>
        /// Example: start 00:00 and end 23:59 of one day give a span of 24 hours instead of 23
        /// hours 59 minutes.
        /// </summary>
        private void UpdateDurationOnWholeDaySet()
        {
            if (DurationField == null)
            {
                return;
            }
            var start = StartField.GetValue<DateTime?>();
            var end = EndField.GetValue<DateTime?>();
            if (!start.HasValue || !end.HasValue)
            {
                return;
            }
            // 2359 instead of 0000 to block a whole day. Otherwise it would just be for 24 hours starting at 1000 a.m. and ending at 1000 a.m. (which would not block two days but one) 
            UpdateDuration(start.Value, end.Value.AddMinutes(1));
        }

        /// <summary>
        /// After an unset the span is taken as end minus start, with no minute added.
        /// </summary>
        private void UpdateDurationOnWholeDayUnset()
        {
            if (DurationField == null)
            {
                return;
            }
            var start = StartField.GetValue<DateTime?>();
            var end = EndField.GetValue<DateTime?>();
            if (!start.HasValue || !end.HasValue)
            {
                return;
            }
            UpdateDuration(start.Value, end.Value);
        }

        /// <summary>
        /// Converts end minus start into the duration field's own value form, using its definition.
        /// </summary>
        private void UpdateDuration(DateTime startTime, DateTime endTime)
        {
            var durationAsDecimal = DurationConverter.TimeSpanToDuration(endTime - startTime, DurationField.Definition);
            DurationField.SetValue(durationAsDecimal);
        }

        private void UpdateDefinitionsForTimeFields(bool triggerValueChanged)
        {
            var isWholeDay = IsWholeDayAppointment();
            UpdateDefinitionForTimeField(StartField, isWholeDay, triggerValueChanged);
            UpdateDefinitionForTimeField(EndField, isWholeDay, triggerValueChanged);
        }

        /// <summary>
        /// Whole-day fields become date-only, others date-time; an unchanged type is left alone,
        /// and a change event is raised only when asked, so the first data-object set switches
        /// types silently.
        /// </summary>
        private void UpdateDefinitionForTimeField(ICoreField timeField, bool isWholeDay, bool triggerValueChanged)
        {
            var oldValue = timeField.Definition.CustomFieldType;
            var newValue = isWholeDay ? CustomFieldType.DateOnly : CustomFieldType.DateTimePickerEn;
            if (oldValue == newValue)
            {
                return;
            }
            timeField.MutableDefinition.CustomFieldType = newValue;
            if (!triggerValueChanged)
            {
                return;
            }
            timeField.TriggerValueChanged();
        }

        private void BackupNormalTimeValues()
        {
            _normalStartTime = StartField.GetValue<DateTime?>()?.TimeOfDay;
            _normalEndTime = EndField.GetValue<DateTime?>()?.TimeOfDay;
        }

        private bool HasBackedUpNormalTimeValues()
        {
            return _normalStartTime.HasValue && _normalEndTime.HasValue;
        } 

        private void RestoreNormalTimeValues()
        {
            RestoreTimeValue(StartField, _normalStartTime);
            RestoreTimeValue(EndField, _normalEndTime);
        }

        /// <summary>
        /// Keeps the field's date and replaces its time of day with the saved one. Example: an end
        /// at 23:59 with a saved 17:00 becomes 17:00 of the same day. A saved 00:00 would put an
        /// end at 23:59 back to the start of its own day, almost a day early, so that case moves to
        /// the next midnight instead.
        /// </summary>
        private void RestoreTimeValue(ICoreField timeField, TimeSpan? normalTimeSpan)
        {
            var timeFieldValue = timeField.GetValue<DateTime?>();
            if (!timeFieldValue.HasValue || !normalTimeSpan.HasValue)
            {
                return; 
            }
            if (IsFieldTimeAt2359(timeField))
            {
                // For a 12 hour time pick this would return true as well
                if (normalTimeSpan.Value.Ticks == 0) // Here because 12 hour pick
                {
                    Move2359ToNextMidnight(timeField);
                    return;
                }
            }
            timeField.SetValue(timeFieldValue.Value.Date.Add(normalTimeSpan.Value));
        }

        #region Helper methods
        protected abstract void FixTimesForWholeDayAppointmentInitially(ICoreDataObject coreDataObject);

        protected abstract void FixTimesForWholeDayAppointmentBeforeSave(ICoreDataObject coreDataObject);

        protected bool IsWholeDayAppointment()
        {
            // A null flag counts as not whole day.
            return WholeDayField.GetValue<bool?>() ?? false;
        }

        protected bool IsFieldTimeAtMidnight(ICoreField timeField)
        {
            var value = timeField.GetValue<DateTime?>();
            if (!value.HasValue)
            {
                return false;
            }
            return value.Value.IsAtMidnight();
        }

        protected bool IsFieldTimeAt2359(ICoreField timeField)
        {
            var value = timeField.GetValue<DateTime?>();
            if(!value.HasValue)
            {
                return false;
            }
            // True when one more minute reaches midnight, as for 23:59 of any day.
            return value.Value.AddMinutes(1.0).IsAtMidnight();
        }

        protected void MarkFieldDirtyWithExistingTimeValue(ICoreField timeField)
        {
            // Sets the field to its own current value; null stays null.
            timeField.SetValue(timeField.GetValue<DateTime?>());
        }

        protected void MoveToMidnightSameDay(ICoreField timeField)
        {
            var value = timeField.GetValue<DateTime?>();
            if (!value.HasValue)
            {
                return;
            }
            timeField.SetValue(value.Value.Date); 
        }

        protected void MoveTo2359SameDay(ICoreField timeField)
        {
            var value = timeField.GetValue<DateTime?>();
            if (!value.HasValue)
            {
                return;
            }
            // Example: any time of a day becomes 23:59 of that day.
            timeField.SetValue(value.Value.Date.AddDays(1).AddMinutes(-1)); 
        }

        protected void MoveMidnightToPreviousDay2359(ICoreField timeField)
        {
            var value = timeField.GetValue<DateTime?>();
            if (!value.HasValue)
            {
                return;
            }
            // Only a value exactly at midnight is changed; any other time is left as is.
            if (value.Value.IsAtMidnight())
            {
                timeField.SetValue(value.Value.AddMinutes(-1));
            }
        }

        protected void Move2359ToNextMidnight(ICoreField timeField)
        {
            var value = timeField.GetValue<DateTime?>();
            if (!value.HasValue)
            {
                return;
            }
            // Only a value one minute before midnight moves: 23:59 becomes 00:00 of the next day.
            var nextMidnight = value.Value.AddMinutes(1);
            if (nextMidnight.IsAtMidnight())
            {
                timeField.SetValue(nextMidnight);
            }
        }

        /// <summary>
        /// Sets a time to the midnight of the following day otherwise leaves it untouched
        /// </summary>
        /// <param name="timeField">any field storing a DateTime value</param>
        protected void MoveToNextMidnight(ICoreField timeField)
        {
            var value = timeField.GetValue<DateTime?>();
            if (!value.HasValue)
            {
                return;
            }
            // Any time of a day, 00:00 included, becomes 00:00 of the following day; only a null
            // value is left as is.
            var nextMidnight = value.Value.Date.AddDays(1);
            timeField.SetValue(nextMidnight);
        }

        private bool HasDurationField(ICoreDataObject coreDataObject, FieldName fieldName)
        {
            FieldDefinition fieldDefinition;
            // False when the object type defines no such field; otherwise the definition decides.
            if (!coreDataObject.ObjectTypeDefinition.Fields.TryGetValue(fieldName, out fieldDefinition))
            {
                return false;
            }
            return fieldDefinition.IsDurationField();
        }
        #endregion
    }
}
