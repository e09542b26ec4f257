/*
 * Computes the TASK_DESCRIPTION field of tasks on the Gw backend as a date text built by the
 * injected date formatter. Tasks flagged as tickets show their respond-until date and time. Other
 * tasks show the interval from start to end. All four inputs are declared as dependencies so they
 * can be read from dependentFields.
 */
using System;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Gw)]
    public class TaskDescriptionFieldHandlerGw : ComputedFieldHandler<string>
    {
        private readonly IDateFormatter _dateFormatter;

        public override ObjectTypeName ObjectTypeName { get; } = ObjectTypeNames.Task;
        public override FieldName FieldName { get; } = "TASK_DESCRIPTION";

        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
            FieldNames.Task.Ticket,
            FieldNames.Task.Start,
            FieldNames.Task.End,
            FieldNames.Task.RespondUntil);

        public TaskDescriptionFieldHandlerGw(IDateFormatter dateFormatter)
        {
            _dateFormatter = dateFormatter;
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.DisplayName = Strings.FieldTitleDescription;
        }

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            // A null ticket flag counts as not a ticket, so such tasks take the interval branch.
            var isTicket = dependentFields.GetValue<bool?>(FieldNames.Task.Ticket) == true;
            if (isTicket)
            {
                var respondUntil = dependentFields.GetValue<DateTime?>(FieldNames.Task.RespondUntil);
                // The respond-until value is passed on even when null; how that case is rendered
                // is up to the formatter.
                return _dateFormatter.FormatDateTime(
                    respondUntil,
                    DateTimeFormatOption.Complete,
                    DateTimeFormatLength.Long,
                    true);
            }

            var start = dependentFields.GetValue<DateTime?>(FieldNames.Task.Start);
            var end = dependentFields.GetValue<DateTime?>(FieldNames.Task.End);
            // Passes false and true for the two flags, whereas the Open task description handler
            // passes true and false.
            return _dateFormatter.FormatInterval(start, end, false, true);
        }
    }
}
