/*
 * Computes the default description of tasks on the Open backend. Milestones are described by their
 * long due date, taken from the start field, joined with a translated milestone label from the
 * in-app definition. Other tasks are described by their start-to-end interval joined with the
 * display value of the first activity type. Empty parts are left out, so either text may shrink to
 * a single part or to an empty string.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Open)]
    public class TaskDescriptionFieldHandlerOpen : ComputedFieldHandler<string>
    {
        private readonly IDateFormatter _dateFormatter;
        private readonly IInAppDefinitionRepository _inAppDefinitionRepository;

        public override ObjectTypeName ObjectTypeName { get; } = ObjectTypeNames.Task;
        public override FieldName FieldName { get; } = FieldNames.DefaultDescription;

        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
            FieldNames.Task.Start,
            FieldNames.Task.End,
            FieldNames.Task.ActivityType,
            FieldNames.Task.IsMilestone);

        public TaskDescriptionFieldHandlerOpen(IDateFormatter dateFormatter, IInAppDefinitionRepository inAppDefinitionRepository)
        {
            _dateFormatter = dateFormatter;
            _inAppDefinitionRepository = inAppDefinitionRepository;
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.DisplayName = Strings.FieldTitleDescription;
        }

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            // A null milestone flag counts as false, so such tasks fall through to the task
            // description.
            if (dependentFields.GetValue<bool?>(FieldNames.Task.IsMilestone) == true)
            {
                return GetMilestoneDescription(dependentFields);
            }

            return GetTaskDescription(dependentFields);
        }

        [NotNull]
        private string GetMilestoneDescription(IDependentFields dependentFields)
        {
            var dueDateValue = dependentFields.GetValue<DateTime?>(FieldNames.Task.Start);
            var formattedDueDateValue = dueDateValue == null
                ? string.Empty
                : _dateFormatter.FormatDateTime(dueDateValue, DateTimeFormatOption.DateOnly, DateTimeFormatLength.Long, true);

            // The label is used only when the in-app definition exists, has translations and holds
            // a MILESTONE key; if any of these steps fails, the label is skipped.
            if (_inAppDefinitionRepository.TryGetInApp("tortavel.itdtask", out var inAppDefinition)
                && inAppDefinition.Translations != null
                && inAppDefinition.Translations.TryGetValue("MILESTONE", out var typeValue))
            {
                // With both parts present, the result is the formatted date, then a comma and a
                // space, then the label; without a date only the label remains.
                if (!string.IsNullOrEmpty(formattedDueDateValue))
                {
                    return string.Join(", ", new[]
                    {
                        formattedDueDateValue,
                        typeValue
                    });
                }
                return typeValue;
            }
            // When no label is available, this returns the formatted date, or an empty string when
            // the start is null.
            return formattedDueDateValue;
        }

        [NotNull]
        private string GetTaskDescription(IDependentFields dependentFields)
        {
            var startDateTimeValue = dependentFields.GetValue<DateTime?>(FieldNames.Task.Start);
            var endDateTimeValue = dependentFields.GetValue<DateTime?>(FieldNames.Task.End);
            // The null-conditional steps turn a missing activity type, a missing values list or an
            // empty list into null.
            var formattedActivityTypeValue = dependentFields.GetValue<ISuggestedValue>(FieldNames.Task.ActivityType)
                ?.Values
                ?.FirstOrDefault()
                ?.GetDisplayValue<string>();

            var formattedDateInterval = _dateFormatter.FormatInterval(startDateTimeValue, endDateTimeValue, true, false);

            // Null or empty parts are filtered out, so with no activity type the result is just
            // the interval, and with neither part it is empty.
            return string.Join(
                ", ",
                new[] { formattedDateInterval, formattedActivityTypeValue }
                    .Where(s => !string.IsNullOrEmpty(s)));
        }
    }
}
