using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    /// <summary>
    /// Field handler which handles the todo working status (which is not stored in the database).
    /// </summary>
    [VirtualFieldHandler(Backend = XrmBackend.Open)]
    public class TodoWorkingStatusHandlerOpen : VirtualFieldHandler<string>
    {
        /// <summary>
        /// Database field name to evaluate.
        /// </summary>
        private const string FIELDNAME_PERCENT = "WORKINGPERCENT";
        /// <summary>
        /// Key for the working status "not started".
        /// </summary>
        private const string KEY_NOTSTARTED = "NOTSTARTED";
        /// <summary>
        /// Key for the working status "in progress".
        /// </summary>
        private const string KEY_INPROGRESS = "INPROGRESS";
        /// <summary>
        /// Key for the working status "completed".
        /// </summary>
        private const string KEY_COMPLETED = "COMPLETED";

        /// <inheritdoc />
        public override ObjectTypeName ObjectTypeName => (ObjectTypeName)"TODO";

        /// <inheritdoc />
        public override FieldName FieldName => (FieldName)"WORKINGSTATUS";

        /// <inheritdoc />
        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields((FieldName)"WORKINGPERCENT");

        /// <inheritdoc />
        public override FieldInputState? InputStateOverride { get; } = null;

        /// <inheritdoc />
        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            // If server has already set PossibleValues, we must not overwrite it.
            if (fieldDefinition.PossibleValues != null)
                return;

            // Status keys are stored in code while their labels come from localized strings, so
            // renaming a key breaks the mapping in GetCurrentStatusKey and SetValue.
            fieldDefinition.PossibleValues = new PossibleValues(new[]
            {
                new PossibleValue(KEY_NOTSTARTED, Strings.TodoWorkingStatusNotStarted),
                new PossibleValue(KEY_INPROGRESS, Strings.TodoWorkingStatusInProgress),
                new PossibleValue(KEY_COMPLETED, Strings.TodoWorkingStatusCompleted)
            });
            // Only one working status may be chosen, matching the single percentage it is derived
            // from.
            fieldDefinition.PossibleValueCardinality = PossibleValueCardinality.One;
        }

        /// <summary>
        /// Gets the virtual field value by using the database field status working percentage.
        /// </summary>
        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            // The status is never stored; it is derived from WORKINGPERCENT on every read.
            return GetCurrentStatusKey(dependentFields);
        }

        /// <summary>
        /// Sets the current field value by calculating the according percentage values for a working status
        /// </summary>
        protected override void SetValue(IDataObject dataObject, IDependentFields dependentFields, string value)
        {
            // Comparing against the derived status keeps an existing in-progress percentage, e.g.
            // 45, when the user reselects "in progress".
            var currentStatus = GetCurrentStatusKey(dependentFields);
            if (currentStatus != value)
            {
                // If not, adjust the percent to the selected status
                int percent;
                // Only the percentage is written; the status follows from it on the next read.
                switch (value)
                {
                    // Not started maps exactly to 0 percent, the only value read back as not
                    // started.
                    case KEY_NOTSTARTED:
                        percent = 0;
                        break;
                    // Completed maps exactly to 100 percent, the only value read back as
                    // completed.
                    case KEY_COMPLETED:
                        percent = 100;
                        break;
                    // Any other value, including an unknown key or null, becomes 10 percent, which
                    // reads back as in progress because it is neither 0 nor 100.
                    default:
                        percent = 10;
                        break;
                }
                dependentFields.SetValue((FieldName)FIELDNAME_PERCENT, percent);
            }
        }

        /// <summary>
        /// Gets the current status key for the percentage of working status
        /// </summary>
        private string GetCurrentStatusKey(IDependentFields dependentFields)
        {
            // A missing percentage is read as int, so it is treated per GetValue's default; values
            // outside 0 and 100, such as 150 or -5, count as in progress.
            var percent = dependentFields.GetValue<int>((FieldName)FIELDNAME_PERCENT);
            switch (percent)
            {
                case 0:
                    return KEY_NOTSTARTED;
                case 100:
                    return KEY_COMPLETED;
                default:
                    return KEY_INPROGRESS;
            }
        }
    }
}
