/*
 * Keeps a start date from lying after an end date. Both fields are sources and targets, and when
 * one changes so that the end falls before the start, the other field is set to the changed
 * field's value.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency.Rules
{
    using System;
    using System.Collections.Generic;

    using LorleRix.DomainEntity;

    
    public class StartEndDateConsistencyRule : MultiDerivedValueConsistencyRule
    {
        private readonly FieldName _startDateField;
        private readonly FieldName _endDateField;

        protected override IEnumerable<FieldName> TargetFieldNames { get; }

        protected override IEnumerable<FieldName> SourceFieldNames { get; }


        public StartEndDateConsistencyRule(FieldName startDateField, FieldName endDateField)
        {
            _startDateField = startDateField;
            _endDateField = endDateField;

            TargetFieldNames = new[] { startDateField, endDateField };
            SourceFieldNames = new[] { startDateField, endDateField };
        }
        

        protected override bool ShallSetValue(FieldName targetFieldName, IValueDerivationContext context)
        {
            // The field that has just changed is never overwritten; only the other one can be.
            if (targetFieldName == context.SourceFieldName)
            {
                return false;
            }

            DateTime? startDate = context.GetValue<DateTime?>(_startDateField);
            DateTime? endDate = context.GetValue<DateTime?>(_endDateField);

            if (!(startDate.HasValue && endDate.HasValue))
            {
                return false;
            }

            // Example: start is the 10th and end the 12th, and start is changed to the 15th; for
            // target end, the 12th is before the 15th, so it is set. Equal dates are left alone.
            return endDate.Value < startDate.Value;
        }
        
        
        protected override object DeriveValue(FieldName targetFieldName, IValueDerivationContext context)
        {
            DateTime? startDate = context.GetValue<DateTime?>(_startDateField);
            DateTime? endDate = context.GetValue<DateTime?>(_endDateField);

            if (!(startDate.HasValue && endDate.HasValue))
            {
                return null;
            }

            // Continuing the example, the source is start, so end gets the 15th; had end been
            // changed to the 8th with start on the 10th, start would get the 8th.
            if (context.SourceFieldName == _startDateField)
            {
                return startDate.Value;
            }
            
            if (context.SourceFieldName == _endDateField)
            {
                return endDate.Value;
            }
            
            // Reached when the context's source name matches neither date field.
            return null;
        }
    }
}
