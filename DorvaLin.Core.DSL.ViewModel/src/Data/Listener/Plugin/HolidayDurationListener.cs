/*
 * Keeps a holiday's start date, end date and duration consistent while it is being edited. Once
 * the data object is attached, changes to the start date, end date or manual-duration flag all go
 * to one handler. That handler keeps the end after the start and makes the duration editable only
 * when the flag is set. With the flag off, it has the backend calculate a duration after the
 * change, if the server's calendar duration feature is available. The listener's own writes go
 * through a batched change so the handler can tell them apart.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend;
using LorleRix.Backend.Server;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("HOLIDAY", EditingOnly = true)]
    public class HolidayDurationListener : CoreDataObjectListenerBase
    {
        private readonly IBackend _backend;
        private readonly IServerFeatureSet _serverFeatureSet;
        private ICoreDataObject _coreDataObject;
        private ICoreField _startDateField;
        private ICoreField _endDateField;
        private ICoreField _durationField;
        private ICoreField _durationManualField;
        /// <summary>
        /// Each duration request replaces this source after cancelling the previous one, so only
        /// the newest request keeps a live token.
        /// </summary>
        private CancellationTokenSource _calculateDurationCancellationTokenSource;

        public HolidayDurationListener(IBackend backend, IServerFeatureSet serverFeatureSet)
        {
            _backend = backend;
            _serverFeatureSet = serverFeatureSet;
        }

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            _coreDataObject = coreDataObject;
            _startDateField = coreDataObject[FieldNames.StartDt];
            _endDateField = coreDataObject[FieldNames.EndDt];
            _durationField = coreDataObject[FieldNames.Duration];
            _durationManualField = coreDataObject[FieldNames.Holiday.DurationManual];
            // All three fields feed the same handler, which branches on the changed field's name;
            // the duration field is not watched, so editing it by hand triggers nothing here.
            _startDateField.ValueChanged += OnFieldValueChanged;
            _endDateField.ValueChanged += OnFieldValueChanged;
            _durationManualField.ValueChanged += OnFieldValueChanged;
            SetInitialFieldValues();
        }

        private void SetInitialFieldValues()
        {
            double? durationNullable = _durationField.GetValue<double?>();
            bool? durationManualNullable = _durationManualField.GetValue<bool?>();

            if (durationNullable == null || durationNullable.Value < 0)
            {
                _durationManualField.SetValue(durationManualNullable);
            }

            // Applies the editable or read-only state from the flag as loaded, before any change
            // event arrives.
            UpdateDurationFieldInputState();
        }

        private void OnFieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // Events flagged as batched are skipped, which is how the listener's own writes
            // through SetValueBatched avoid re-entering this handler.
            if (eventArgs.Batched)
            {
                return;
            }

            DateTime? startDateNullable = _startDateField.GetValue<DateTime?>();
            DateTime? endDateNullable = _endDateField.GetValue<DateTime?>();
            bool holidayDurationManual = _durationManualField.GetValue<bool?>() ?? false;

            // Special logic for start-/end-date (adapted from original service impl.)
            if (eventArgs.FieldName == FieldNames.StartDt && startDateNullable != null)
            {
                // If the end is missing or not after the new start, it is moved one day past the
                // start: setting the start to day 10 while the end is on day 8 gives an end of day
                // 11.
                if (endDateNullable == null
                    || startDateNullable.Value >= endDateNullable.Value)
                {
                    SetValueBatched(_endDateField, startDateNullable.Value.AddDays(1));
                }
            }

            // Special logic for start-/end-date (adapted from original service impl.)
            if (eventArgs.FieldName == FieldNames.EndDt && endDateNullable != null)
            {
                // This is the mirror case: if the start is missing or not before the new end, it
                // is moved to one day before the end.
                if (startDateNullable == null
                    || startDateNullable.Value >= endDateNullable.Value)
                {
                    SetValueBatched(_startDateField, endDateNullable.Value.AddDays(-1));
                }
            }

            // Adapted from original LogicAction (TS700).
            if (eventArgs.FieldName == FieldNames.Holiday.DurationManual)
            {
                UpdateDurationFieldInputState();
            }

            // With the flag off, any of the three changes leads to a recalculation run through the
            // event's deferral; this includes switching the flag off.
            if (!holidayDurationManual)
            {
                ((CoreDataChangedEventArgs) eventArgs).ExecuteDeferral(RecalculateDurationFieldAsync);
            }
        }

        private async Task RecalculateDurationFieldAsync()
        {
            // Duration calculation check adapted from CalculateDurationLogicAction (TS700)
            if (!_serverFeatureSet.CalendarDurationCalculation.IsAvailable)
            {
                return;
            }

            // Calculation logic adapted from original LogicAction (TS700).
            DateTime? startDateNullable = _startDateField.GetValue<DateTime?>();
            DateTime? endDateNullable = _endDateField.GetValue<DateTime?>();

            // A calculation needs both dates; if either is missing, the current duration is kept.
            if (startDateNullable == null || endDateNullable == null)
            {
                return;
            }

            double? durationValueNullable = await CalculateDurationAsync(startDateNullable.Value, endDateNullable.Value);

            // A null result, from a failed call or a missing reply value, leaves the current
            // duration untouched.
            if (durationValueNullable != null)
            {
                SetValueBatched(_durationField, durationValueNullable);
            }
        }

        private void UpdateDurationFieldInputState()
        {
            bool holidayDurationManual = _durationManualField.GetValue<bool?>() ?? false;

            _durationField.InputState = holidayDurationManual ? FieldInputState.Editable : FieldInputState.ReadOnly;
        }

        private async Task<double?> CalculateDurationAsync(DateTime startDate, DateTime endDate)
        {
            _calculateDurationCancellationTokenSource?.Cancel();
            _calculateDurationCancellationTokenSource = new CancellationTokenSource();

            try
            {
                // Original called pGetMaxAllowedDurationValue by DOF TASK_SEC_RIGHTS_M to check if calendar calculation is allowed for current user.
                // All user have this right - so no additional check is required.
                CalendarDuration result = await _backend.GetCalendarDuration(
                    startDate, endDate, _calculateDurationCancellationTokenSource.Token);
                return result?.Value;
            }
            catch (Exception)
            {
                // Any exception, including one raised when a superseded request is cancelled,
                // becomes null rather than reaching the deferral.
                return null;
            }
        }

        private void SetValueBatched<T>(ICoreField field, T value)
        {
            _coreDataObject.BatchChange(() => field.SetValue(value));
        }
    }
}
