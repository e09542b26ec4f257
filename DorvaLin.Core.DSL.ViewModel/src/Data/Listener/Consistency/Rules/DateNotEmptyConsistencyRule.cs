/*
 * Puts a date field's previous value back when a change leaves the field empty; the field is both
 * the only source and the target.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency.Rules
{
    using System;
    using System.Collections.Generic;

    using LorleRix.DomainEntity;

    
    internal class DateNotEmptyConsistencyRule : DerivedValueConsistencyRule<DateTime?>
    {
        protected override FieldName TargetFieldName { get; }

        protected override IEnumerable<FieldName> SourceFieldNames => new[] { TargetFieldName };


        public DateNotEmptyConsistencyRule(FieldName fieldName)
        {
            TargetFieldName = fieldName;
        }


        protected override bool ShallSetValue(IValueDerivationContext context)
        {
            // Both parts must hold: the field is now null and the context carries an old value. At
            // registration the context has no old value, so nothing is set then.
            return !context.GetValue<DateTime?>(TargetFieldName).HasValue && context.HasOldValue;
        }


        protected override DateTime? DeriveValue(IValueDerivationContext context)
        {
            return context.GetOldValue<DateTime?>();
        }
    }
}
