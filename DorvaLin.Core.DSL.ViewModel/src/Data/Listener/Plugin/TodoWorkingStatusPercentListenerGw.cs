using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListenerAttribute("TODO",
        Backend = XrmBackend.Gw,
        EditingOnly = true)]
    public class TodoWorkingStatusPercentListenerGw : CoreDataObjectListenerBase
    {
        private ICoreField _workingStatusField;
        private ICoreField _workingPercentField;

        private const int NOT_STARTED_POSSIBLE_VALUE_INDEX = 0;
        private const int IN_PROGRESS_POSSIBLE_VALUE_INDEX = 1;
        private const int COMPLETED_POSSIBLE_VALUE_INDEX = 2;

        public override void OnCreate(ICoreDataObject coreDataObject)
        {
            base.OnCreate(coreDataObject);
            _workingStatusField = coreDataObject[(FieldName) "WORKINGSTATUS"];
            _workingStatusField.ValueChanged += WorkingStatusFieldOnValueChanged;
            _workingPercentField = coreDataObject[(FieldName) "WORKINGPERCENT"];
            _workingPercentField.ValueChanged += WorkingPercentFieldOnValueChanged;
        }

        private void WorkingStatusFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            UpdateWorkingPercentFromWorkingStatus();
        }

        private void WorkingPercentFieldOnValueChanged(object sender, ValueChangedEventArgs valueChangedEventArgs)
        {
            UpdateWorkingStatusFromWorkingPercent();
        }

        private void UpdateWorkingStatusFromWorkingPercent()
        {
            var workingPercent = _workingPercentField.GetValue<int?>();
            var oldWorkingStatus = _workingStatusField.GetValue<string>();

            if (workingPercent == null)
            {
                return;
            }

            var newWorkingStatus = GetWorkingStatusFromWorkingPercent(workingPercent.Value);

            // The status is only written when it differs, which ends the round trip with the
            // percent handler.
            if (oldWorkingStatus != newWorkingStatus)
            {
                _workingStatusField.SetValue(newWorkingStatus);
            }
        }

        private string GetWorkingStatusFromWorkingPercent(int workingPercent)
        {
            int possibleValueIndex;

            // Only exactly 0 and 100 map to the first and third possible values. Every other
            // number, including negatives and values over 100, maps to in progress.
            switch (workingPercent)
            {
                case 0:
                    possibleValueIndex = NOT_STARTED_POSSIBLE_VALUE_INDEX;
                    break;
                case 100:
                    possibleValueIndex = COMPLETED_POSSIBLE_VALUE_INDEX;
                    break;
                default:
                    possibleValueIndex = IN_PROGRESS_POSSIBLE_VALUE_INDEX;
                    break;
            }

            return _workingStatusField.Definition.PossibleValues.GetByIndex(possibleValueIndex).GetDatabaseValue<string>();
        }

        private void UpdateWorkingPercentFromWorkingStatus()
        {
            var workingStatus = _workingStatusField.GetValue<string>();
            var workingPercent = _workingPercentField.GetValue<int?>();

            // An existing percent that already matches the new status is kept, so 30 stays with in
            // progress. Otherwise the default is written: status completed with percent 30 gives
            // 100, and the percent handler then maps 100 back to completed and writes nothing.
            if (workingPercent != null)
            {
                var workingStatusFromWorkingPercent = GetWorkingStatusFromWorkingPercent(workingPercent.Value);

                if (workingStatus == workingStatusFromWorkingPercent)
                {
                    return;
                }
            }

            var default_WorkingPercent_OfWorkingStatus = GetDefaultWorkingPercentFromWorkingStatus(workingStatus);

            // A status not found among the possible values, or one at a position past the third,
            // gives null and leaves the percent unchanged.
            if (default_WorkingPercent_OfWorkingStatus != null)
            {
                _workingPercentField.SetValue(default_WorkingPercent_OfWorkingStatus.Value);
            }
        }

        private int? GetDefaultWorkingPercentFromWorkingStatus(string workingStatus)
        {
            var possibleValues = _workingStatusField.Definition.PossibleValues;

            for (var index = 0; index < possibleValues.Count; index++)
            {
                if (possibleValues.GetByIndex(index).DatabaseValueEquals(workingStatus))
                {
                    switch (index)
                    {
                        case NOT_STARTED_POSSIBLE_VALUE_INDEX:
                            return 0;
                        case IN_PROGRESS_POSSIBLE_VALUE_INDEX:
                            return 50;
                        case COMPLETED_POSSIBLE_VALUE_INDEX:
                            return 100;
                    }
                }
            }

            return null;
        }
    }
}
