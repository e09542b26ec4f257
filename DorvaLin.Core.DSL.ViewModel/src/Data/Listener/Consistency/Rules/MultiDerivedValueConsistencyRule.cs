/*
 * Keeps several target fields consistent with a set of source fields. Registration works as in the
 * single-target rule: subscribe to each source field's ValueChanged, then apply once for a new
 * object when ApplyInitially is true. Each application may first run DeriveValueOnce. It then
 * walks the targets in order, skipping any without full rights or any that ShallSetValue refuses,
 * and writes the untyped result of DeriveValue through CoreObjectValueAccessors.SetFieldValue.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency.Rules
{
    using System.Collections.Generic;

    using DorvaLin.Core.Framework.Data;
    using LorleRix.DomainEntity;

    
    public abstract class MultiDerivedValueConsistencyRule : IConsistencyRule
    {
        /// <summary>
        /// Re-entry guard: writes to targets that are also sources would otherwise call ApplyRule
        /// again from inside the loop.
        /// </summary>
        private bool _fieldChanging;

        protected abstract IEnumerable<FieldName> TargetFieldNames { get; }

        protected abstract IEnumerable<FieldName> SourceFieldNames { get; }


        public void Register(ICoreDataObject coreDataObject)
        {
            foreach (FieldName sourceFieldName in SourceFieldNames)
            {
                coreDataObject[sourceFieldName].ValueChanged += OnSourceFieldValueChanged;
            }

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
                // The once-step runs before any rights check, so it still runs when no target is
                // writable.
                if (ShallSetValueOnce(context))
                {
                    DeriveValueOnce(context);
                }

                // Targets are handled one at a time, so ShallSetValue and DeriveValue for a later
                // target are called after earlier targets in the same pass have been written.
                foreach (FieldName targetFieldName in TargetFieldNames)
                {
                    ICoreField coreField = coreDataObject[targetFieldName];

                    if (coreField.Right < FieldRight.Full)
                    {
                        // Nothing to do, if field is not changeable
                        continue;
                    }

                    if (!ShallSetValue(targetFieldName, context))
                    {
                        continue;
                    }

                    object value = DeriveValue(targetFieldName, context);
                    // The value is an object here, unlike the typed SetValue used by the
                    // single-target rule.
                    CoreObjectValueAccessors.SetFieldValue(coreField, value);
                }
            }
            finally
            {
                _fieldChanging = false;
            }
        }


        protected virtual bool ApplyInitially => true;


        protected virtual bool ShallSetValueOnce(IValueDerivationContext context)
        {
            return false;
        }


        protected virtual bool ShallSetValue(FieldName targetFieldName, IValueDerivationContext context)
        {
            return true;
        }


        protected virtual void DeriveValueOnce(IValueDerivationContext context)
        {
        }


        protected abstract object DeriveValue(FieldName targetFieldName, IValueDerivationContext context);
    }
}
