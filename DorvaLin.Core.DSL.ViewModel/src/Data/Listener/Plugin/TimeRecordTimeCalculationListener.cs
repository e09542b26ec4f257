/*
 * Keeps the start, end and actual duration of a time record consistent, and rounds the charge
 * duration. OnCreate stores the data object, and OnDataObjectSet caches the four fields and
 * subscribes to their changes, so OnCreate must run before any handler fires. A change to start,
 * end or actual duration derives the other values and writes them together through SetFields
 * inside BatchChange. A change to charge duration is only rounded up in place. Durations are
 * stored as fractions of a day, and every handler ignores changes flagged as Batched.
 */
using System;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListenerAttribute("ITDTIME",
        EditingOnly = true)]
    public class TimeRecordTimeCalculationListener : CoreDataObjectListenerBase
    {
        private readonly ISession _session;

        /// <summary>
        /// Set in OnCreate and used by SetFields and the charge handler to group their writes in
        /// BatchChange.
        /// </summary>
        private ICoreDataObject _coreDataObject;

        private ICoreField _startField;
        private ICoreField _endField;
        private ICoreField _actualDurationField;
        private ICoreField _chargeDurationField;

        /// <summary>
        /// Both granularities are read in minutes from the session settings on each access, so a
        /// settings change applies to the next edit.
        /// </summary>
        private TimeSpan RealtimeGranularitySpan => TimeSpan.FromMinutes(_session.Settings.TimeRecording.RealTimeGranularityMinutes);
        private TimeSpan ChargeGranularitySpan => TimeSpan.FromMinutes(_session.Settings.TimeRecording.ChargeTimeGranularityMinutes);

        public TimeRecordTimeCalculationListener(ISession session)
        {
            _session = session;
        }

        public override void OnCreate(ICoreDataObject coreDataObject)
        {
            _coreDataObject = coreDataObject;
        }

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            RegisterToTimeFieldChanges(coreDataObject);
        }

        private void RegisterToTimeFieldChanges(ICoreDataObject coreDataObject)
        {
            // Each field is fetched and subscribed only while its cache is null, so repeated
            // OnDataObjectSet calls add no second handler.
            if (_startField == null)
            {
                _startField = coreDataObject[FieldNames.TimeRecord.Start];
                _startField.ValueChanged += StartFieldOnValueChanged;
            }

            if (_endField == null)
            {
                _endField = coreDataObject[FieldNames.TimeRecord.End];
                _endField.ValueChanged += EndFieldOnValueChanged;
            }

            if (_actualDurationField == null)
            {
                _actualDurationField = coreDataObject[FieldNames.TimeRecord.ActualTime];
                _actualDurationField.ValueChanged += ActualDurationFieldOnValueChanged;
            }

            if (_chargeDurationField == null)
            {
                _chargeDurationField = coreDataObject[FieldNames.TimeRecord.ChargeTime];
                _chargeDurationField.ValueChanged += ChargeDurationFieldOnValueChanged;
            }
        }

        private void StartFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            if (eventArgs.Batched ||
                _startField == null ||
                _endField == null ||
                _actualDurationField == null)
            {
                return;
            }

            var startTime = _startField.GetValue<DateTime?>();
            var endTime = _endField.GetValue<DateTime?>();

            if (startTime == null ||
                endTime == null)
            {
                return;
            }

            var roundedStartTime = DateTimeUtils.Round(startTime.Value, RealtimeGranularitySpan);
            DateTime roundedEndTime;

            // With a 15-minute granularity, a start rounded onto the current end of 09:00 pushes
            // the end to 09:15, so the record keeps a length. If the rounded start passes the end,
            // the end moves with it, keeping the stored actual duration, or the old
            // end-minus-start span when that field is empty.
            if (roundedStartTime.Equals(endTime))
            {
                roundedEndTime = roundedStartTime + RealtimeGranularitySpan;
            }
            else if (roundedStartTime > endTime)
            {
                var duration = TimeSpan.FromDays(_actualDurationField.GetValue<double?>() ?? (endTime.Value - startTime.Value).TotalDays);
                roundedEndTime = roundedStartTime + duration;
            }
            else
            {
                roundedEndTime = endTime.Value;
            }

            SetFields(roundedStartTime, roundedEndTime);
        }

        private void EndFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            if (eventArgs.Batched ||
                _startField == null ||
                _endField == null ||
                _actualDurationField == null)
            {
                return;
            }

            var startTime = _startField.GetValue<DateTime?>();
            var endTime = _endField.GetValue<DateTime?>();

            if (startTime == null ||
                endTime == null)
            {
                return;
            }

            var roundedEndTime = DateTimeUtils.Round(endTime.Value, RealtimeGranularitySpan);

            // An end rounded onto the start gets one granularity step added. An end rounded before
            // the start moves the start instead, keeping the span from the start to the previous
            // end: start 09:00, old end 10:00 and new end 08:30 give start 07:30. Without an old
            // value, or with a span below one step, the start lands one granularity before the new
            // end.
            if (roundedEndTime.Equals(startTime))
            {
                roundedEndTime = startTime.Value + RealtimeGranularitySpan;
            }
            else if (roundedEndTime < startTime.Value)
            {
                var deltaSpan = (eventArgs.HasOldValue ? eventArgs.GetOldValue<DateTime?>() - startTime.Value : null) ?? RealtimeGranularitySpan;

                if (deltaSpan < RealtimeGranularitySpan)
                {
                    startTime = roundedEndTime - RealtimeGranularitySpan;
                }
                else
                {
                    startTime = roundedEndTime - deltaSpan;
                }
            }

            SetFields(startTime, roundedEndTime);
        }

        private void ActualDurationFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            if (eventArgs.Batched ||
                _startField == null ||
                _endField == null ||
                _actualDurationField == null)
            {
                return;
            }

            var startTime = _startField.GetValue<DateTime?>();
            var duration = _actualDurationField.GetValue<double?>();

            if (startTime == null ||
                duration == null)
            {
                return;
            }

            DateTime endTime;

            // A positive duration in days, e.g. 0.5 for 12 hours, is added to the start, and the
            // sum is passed to DateTimeUtils.Ceil with the realtime granularity. Zero or a
            // negative value gives an end equal to the start, so SetFields then stores a duration
            // of 0.
            if (duration > 0)
            {
                var durationSpan = TimeSpan.FromDays(duration.Value);
                endTime = DateTimeUtils.Ceil(startTime.Value + durationSpan, RealtimeGranularitySpan);
            }
            else
            {
                endTime = startTime.Value;
            }

            SetFields(startTime.Value, endTime);
        }

        private void ChargeDurationFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            if (eventArgs.Batched ||
                _chargeDurationField == null)
            {
                return;
            }

            var chargeDuration = _chargeDurationField.GetValue<double?>();
            if (chargeDuration == null)
            {
                return;
            }

            // The charge value is in days, 0.5 meaning 12 hours. The Ceiling result is written
            // back inside BatchChange, and this handler skips batched changes.
            var chargeDurationSpan = TimeSpan.FromDays(chargeDuration.Value);

            var chargeDurationSpanCeiling = chargeDurationSpan.Ceiling(ChargeGranularitySpan);

            _coreDataObject.BatchChange(() =>
            {
                _chargeDurationField.SetValue(chargeDurationSpanCeiling.TotalDays);
            });
        }

        /// <summary>
        /// A null start or end leaves that field as it is, and the actual duration is recomputed
        /// only when both are given: start 09:00 and end 10:30 store 1.5 hours, which is 0.0625
        /// days.
        /// </summary>
        private void SetFields(DateTime? startTime, DateTime? endTime)
        {
            _coreDataObject.BatchChange(() =>
            {
                if (startTime.HasValue)
                {
                    _startField.SetValue(startTime.Value);
                }

                if (endTime.HasValue)
                {
                    _endField.SetValue(endTime.Value);
                }

                if (startTime.HasValue && endTime.HasValue)
                {
                    var duration = (endTime.Value - startTime.Value).TotalDays;
                    _actualDurationField.SetValue(duration);
                }
            });
        }
    }
}
