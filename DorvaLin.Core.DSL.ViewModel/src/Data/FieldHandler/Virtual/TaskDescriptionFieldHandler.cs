/*
 * Computes the TASK field TASK_DESCRIPTION as a formatted date interval from the task's START_DT
 * and END_DT, using the injected date formatter. It is marked with ServerConstraint.Gw rather than
 * a Backend value, and lists its inputs through DependentFieldNames.
 */
using System;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.DomainEntity;
using LorleRix.Backend.Interface.Server;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(ServerConstraint = ServerConstraint.Gw)]
    public class TaskDescriptionFieldHandler : ComputedFieldHandler<string>
    {
        private readonly IDateFormatter _dateFormatter;

        public TaskDescriptionFieldHandler(IDateFormatter dateFormatter)
        {
            _dateFormatter = dateFormatter;
        }

        public override ObjectTypeName ObjectTypeName => (ObjectTypeName) "TASK";
        public override FieldName FieldName => (FieldName) "TASK_DESCRIPTION";

        public override System.Collections.Generic.IEnumerable<FieldName> DependentFieldNames =>
            new[] {(FieldName) "START_DT", (FieldName) "END_DT"};

        /// <summary>
        /// Both dates are read as nullable and passed to FormatInterval as they are, so a missing
        /// start or end date is left to the formatter to handle.
        /// </summary>
        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            DateTime? startDate = dependentFields.GetValue<DateTime?>((FieldName) "START_DT");
            DateTime? endDate = dependentFields.GetValue<DateTime?>((FieldName) "END_DT");

            return _dateFormatter.FormatInterval(startDate, endDate);
        }
    }
}
