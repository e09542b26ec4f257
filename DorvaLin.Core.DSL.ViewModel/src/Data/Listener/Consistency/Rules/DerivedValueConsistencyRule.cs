/*
 * Gives a base for a rule that computes one target field from some source fields. Register
 * subscribes to each source field's ValueChanged and, for a new object with ApplyInitially true,
 * applies the rule once right away. ApplyRule then skips a target without full rights, asks
 * ShallSetValue, and writes the result of DeriveValue.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency.Rules
{
    using System.Collections.Generic;

    using DorvaLin.Core.Framework.Data;
    using LorleRix.DomainEntity;

    
    public abstract class DerivedValueConsistencyRule<TTargetValue> : IConsistencyRule
    {
        /// <summary>
        /// Guards against re-entry: a ValueChanged raised while the rule writes its own target
        /// returns early instead of recursing. The flag belongs to the rule instance, not to any
        /// one object.
        /// </summary>
        private bool _fieldChanging;

        protected abstract FieldName TargetFieldName { get; }

        protected abstract IEnumerable<FieldName> SourceFieldNames { get; }
        

        public void Register(ICoreDataObject coreDataObject)
        {
            foreach (FieldName sourceFieldName in SourceFieldNames)
            {
                coreDataObject[sourceFieldName].ValueChanged += OnSourceFieldValueChanged;
            }

            // The subscription comes first, so a write made here reaches
            // OnSourceFieldValueChanged, which is then stopped by _fieldChanging.
            if (ApplyInitially && coreDataObject.IsNew)
            {
                ApplyRule(coreDataObject, new CoreDataObjectValueDerivationContext(coreDataObject));
            }
        }


        private void OnSourceFieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            ApplyRule(eventArgs.CoreDataObject, new ValueChangedValueDerivationContext(eventArgs));
        }


        private void ApplyRule(ICoreDataObject coreDataObject, IValueDerivationContext context)
        {
            if (_fieldChanging)
            {
                return;
            }

            _fieldChanging = true;
            try
            {
                ICoreField coreField = coreDataObject[TargetFieldName];

                // FieldRight is compared by order, so any right below Full leaves the target
                // untouched.
                if (coreField.Right < FieldRight.Full)
                {
                    // Nothing to do, if field is not changeable
                    return;
                }

                if (!ShallSetValue(context))
                {
                    return;
                }

                coreField.SetValue(DeriveValue(context));
            }
            finally
            {
                // Reset in finally so that a failing derivation or write does not leave the rule
                // blocked for later changes.
                _fieldChanging = false;
            }
        }


        protected virtual bool ApplyInitially => true;


        protected virtual bool ShallSetValue(IValueDerivationContext context)
        {
            return true;
        }


        protected abstract TTargetValue DeriveValue(IValueDerivationContext context);
    }
}
