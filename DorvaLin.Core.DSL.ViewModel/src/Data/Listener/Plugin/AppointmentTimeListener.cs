/*
 * Keeps an appointment's start, end, duration and whole-day fields consistent while one of them is
 * edited. Each change handler writes the dependent fields inside BatchChange, and the
 * _fieldsChanging flag stops the handlers set off by those writes from cascading; fields already
 * in the incoming batch are left alone. The last whole-day state is kept in _wholeDay, and the
 * normal start and end times of day are backed up so that they can be restored when whole-day is
 * switched off. OnCreate must run first, because it fetches the fields and subscribes the
 * handlers.
 */
using System;
using System.Linq;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Duration;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
  [CoreDataObjectListener("APPOINTMENT", EditingOnly = true)]
  public class AppointmentTimeListener : CoreDataObjectListenerBase
  {
    readonly IDurationConverter _durationConverter;

    ICoreField _startField;
    ICoreField _endField;
    ICoreField _wholeDayField;
    ICoreField _durationField;

    /// <summary>
    /// Only OnWholeDayChanged updates this value; the other handlers compare it with the field and
    /// return early when whole-day has just changed.
    /// </summary>
    bool _wholeDay;
    TimeSpan? _normalStartTime;
    TimeSpan? _normalEndTime;
    /// <summary>
    /// Reentrancy guard: while it is set, BatchChange skips its action.
    /// </summary>
    bool _fieldsChanging;

    public AppointmentTimeListener(IDurationConverter durationConverter)
    {
      _durationConverter = durationConverter;
    }

    public override void OnCreate(ICoreDataObject coreDataObject)
    {
      _startField = coreDataObject[FieldNames.Appointment.Start];
      _startField.ValueChanged += OnStartChanged;

      _endField = coreDataObject[FieldNames.Appointment.End];
      _endField.ValueChanged += OnEndChanged;

      _wholeDayField = coreDataObject[FieldNames.Appointment.WholeDay];
      _wholeDayField.ValueChanged += OnWholeDayChanged;

      _durationField = coreDataObject[FieldNames.Appointment.Duration];
      _durationField.ValueChanged += OnDurationChanged;

      // A whole-day appointment has no backed-up times here, so RestoreNormalTimeValues falls back
      // to 8:00 to 18:00 unless a later normal edit backs them up.
      _wholeDay = IsWholeDayAppointment();

      if (_wholeDay)
        return;

      BackupStartTime();
      BackupEndTime();
    }

    bool IsWholeDayAppointment()
      => _wholeDayField.GetValue<bool?>() ?? false;

    /// <summary>
    /// The flag is cleared in finally, so an exception inside the action does not block all later
    /// updates.
    /// </summary>
    void BatchChange(ValueChangedEventArgs eventArgs, Action action)
    {
      if (_fieldsChanging)
        return;

      _fieldsChanging = true;

      try
      {
        eventArgs.CoreDataObject.BatchChange(action);
      }
      finally
      {
        _fieldsChanging = false;
      }
    }

    /// <summary>
    /// Always false for unbatched events.
    /// </summary>
    bool IsFieldInBatchChange(ValueChangedEventArgs eventArgs, FieldName fieldName)
      => eventArgs.Batched && eventArgs.FieldsInBatch != null && eventArgs.FieldsInBatch.Contains(fieldName);

    void OnStartChanged(object sender, ValueChangedEventArgs eventArgs)
    {
      var currentWholeDay = IsWholeDayAppointment();

      // If the whole-day-field changed the value, do not change other values.
      // This would leave the appointment in an invalid state.
      if (_wholeDay != currentWholeDay)
        return;

      // Back up in a normal day schedule. Need to set exactly before anything changes.
      if (!currentWholeDay)
        BackupStartTime();

      // End follows start and keeps the duration, unless the same batch already set End.
      BatchChange(eventArgs, () =>
      {
        if (!IsFieldInBatchChange(eventArgs, FieldNames.Appointment.End))
          UpdateEndOnStartChange();
      });
    }

    /// <summary>
    /// Example: start 9:00 with a duration that converts to one hour gives end 10:00; without a
    /// start or a duration, a whole-day end is only written back with its own value.
    /// </summary>
    void UpdateEndOnStartChange()
    {
      var startValue = _startField.GetValue<DateTime?>();
      var duration = _durationField.GetValue<double?>();

      if (startValue.HasValue && duration.HasValue)
      {
        _endField.SetValue(startValue + GetDurationAsTimeSpan(duration.Value));

        return;
      }

      if (IsWholeDayAppointment())
        SetTimeFieldToCurrentValue(_endField);
    }

    void OnEndChanged(object sender, ValueChangedEventArgs eventArgs)
    {
      var currentWholeDay = IsWholeDayAppointment();

      // If the whole-day-field changed the value, do not change other values.
      // This would leave the appointment in an invalid state.
      if (_wholeDay != currentWholeDay)
        return;

      // Back up in a normal day schedule. Need to set exactly before anything changes.
      if (!currentWholeDay)
        BackupEndTime();

      // Start is adjusted before the duration is recomputed, so the new duration uses the
      // corrected start.
      BatchChange(eventArgs, () =>
      {
        if (!IsFieldInBatchChange(eventArgs, FieldNames.Appointment.Start))
          UpdateStartOnEndChange();

        if (!IsFieldInBatchChange(eventArgs, FieldNames.Appointment.Duration))
          UpdateDuration();
      });
    }

    void UpdateStartOnEndChange()
    {
      var startValue = _startField.GetValue<DateTime?>();
      var endValue = _endField.GetValue<DateTime?>();

      // Equal times also count; for example, start 10:00 and a new end of 9:00 moves start to
      // 8:30, or to one day before the end for a whole-day appointment.
      if (startValue.HasValue && endValue.HasValue && endValue <= startValue)
      {
        var fallback = IsWholeDayAppointment() ? TimeSpan.FromDays(1) : TimeSpan.FromMinutes(30);

        _startField.SetValue(endValue - fallback);

        return;
      }

      if (IsWholeDayAppointment())
        SetTimeFieldToCurrentValue(_startField);
    }

    void SetTimeFieldToCurrentValue(ICoreField field)
    {
      field.SetValue(field.GetValue<DateTime?>());
    }

    void OnWholeDayChanged(object sender, ValueChangedEventArgs eventArgs)
    {
      var currentWholeDay = IsWholeDayAppointment();

      // Leaving early as nothing in whole-day changed
      if (_wholeDay == currentWholeDay)
        return;

      // Times are restored only when switching whole-day off and only if the batch did not set
      // start or end; the duration is recomputed in both directions.
      BatchChange(eventArgs, () =>
      {
        if (!currentWholeDay
          && !IsFieldInBatchChange(eventArgs, FieldNames.Appointment.Start)
          && !IsFieldInBatchChange(eventArgs, FieldNames.Appointment.End))
          RestoreNormalTimeValues();

        if (!IsFieldInBatchChange(eventArgs, FieldNames.Appointment.Duration))
          UpdateDuration();
      });

      // Set after the batch, so a start or end handler that runs before this still sees the old
      // state and returns without backing up times.
      _wholeDay = currentWholeDay;
    }

    void UpdateDuration()
    {
      var startTime = _startField.GetValue<DateTime?>();
      var endTime = _endField.GetValue<DateTime?>();

      if (!startTime.HasValue || !endTime.HasValue)
        return;

      UpdateDuration(startTime.Value, endTime.Value);
    }

    void UpdateDuration(DateTime startTime, DateTime endTime)
    {
      var duration = _durationConverter.TimeSpanToDuration(endTime - startTime, _durationField.Definition);

      _durationField.SetValue<double?>(duration);
    }

    TimeSpan GetDurationAsTimeSpan(double duration)
      => _durationConverter.DurationToTimeSpan(duration, _durationField.Definition);

    void OnDurationChanged(object sender, ValueChangedEventArgs eventArgs)
    {
      if (_wholeDay != IsWholeDayAppointment())
        return;

      var startChanged = IsFieldInBatchChange(eventArgs, FieldNames.Appointment.Start);
      var endChanged = IsFieldInBatchChange(eventArgs, FieldNames.Appointment.End);

      // When both start and end came in the batch, the duration is taken as given.
      if (startChanged && endChanged)
        return;

      var duration = _durationField.GetValue<double?>();

      if (!duration.HasValue)
        return;

      // If only the end changed, start is derived from the end; otherwise the end is derived from
      // the start.
      if (endChanged)
      {
        var end = _endField.GetValue<DateTime?>();

        if (!end.HasValue)
          return;

        BatchChange(eventArgs, () => { _startField.SetValue(end - GetDurationAsTimeSpan(duration.Value)); });
      }
      else
      {
        var start = _startField.GetValue<DateTime?>();

        if (!start.HasValue)
          return;

        BatchChange(eventArgs, () =>
        {
          _endField.SetValue(start + GetDurationAsTimeSpan(duration.Value));

          // For whole-day appointments the start is written back with its own value unless the
          // batch set it.
          if (IsWholeDayAppointment() && !IsFieldInBatchChange(eventArgs, FieldNames.Appointment.Start))
            SetTimeFieldToCurrentValue(_startField);
        });
      }
    }

    void BackupStartTime()
    {
      _normalStartTime = _startField.GetValue<DateTime?>()?.TimeOfDay;
    }

    void BackupEndTime()
    {
      _normalEndTime = _endField.GetValue<DateTime?>()?.TimeOfDay;
    }

    void RestoreNormalTimeValues()
    {
      TimeSpan startTime, endTime;

      // Both backups are needed; if either is missing, the default range 8:00 to 18:00 is used.
      if (_normalStartTime.HasValue && _normalEndTime.HasValue)
      {
        startTime = _normalStartTime.Value;
        endTime = _normalEndTime.Value;
      }
      else
      {
        startTime = TimeSpan.FromHours(8);
        endTime = TimeSpan.FromHours(18);
      }

      RestoreTimeValue(_startField, 0, startTime);
      // The end date moves back one day before the time is added, so an end on day D+1 with backup
      // 17:00 becomes day D at 17:00.
      RestoreTimeValue(_endField, -1, endTime);
    }

    void RestoreTimeValue(ICoreField timeField, int dayOffset, TimeSpan? normalTimeSpan)
    {
      var timeValue = timeField.GetValue<DateTime?>();

      // An empty field stays empty.
      if (!timeValue.HasValue || !normalTimeSpan.HasValue)
        return;

      timeField.SetValue<DateTime?>(timeValue.Value.Date.AddDays(dayOffset).Add(normalTimeSpan.Value));
    }
  }
}
