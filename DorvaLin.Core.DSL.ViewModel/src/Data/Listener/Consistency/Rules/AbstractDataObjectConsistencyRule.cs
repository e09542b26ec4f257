/*
 * Lets a rule watch a whole data object's FieldValuesChanged event and passes a change to
 * OnChanged only when it touches one of the configured field names. Register stores the object,
 * subscribes to the event, and then runs OnRegistered once for the initial state. Both hooks run
 * with _invokingRule set, so changes the rule makes itself are ignored instead of re-entering it.
 * Any exception from a hook is logged rather than thrown.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency.Rules
{
    using System;
    using System.Collections.Generic;

    using VelreRa.Logging;

    using DorvaLin.Core.Framework.Data;
    using LorleRix.DomainEntity;
    using static VelreRa.Logging.LogManager;

    
    public abstract class AbstractDataObjectConsistencyRule : IConsistencyRule
    {
        private static readonly ILogger Logger = Get<AbstractDataObjectConsistencyRule>();

        private readonly HashSet<FieldName> _relevantFieldNames;
        /// <summary>
        /// Set while a hook runs; there is one flag per rule instance.
        /// </summary>
        private bool _invokingRule;

        protected ICoreDataObject CoreDataObject { get; private set; }


        protected AbstractDataObjectConsistencyRule(params FieldName[] relevantFieldNames)
        {
            // Duplicate names collapse in the set; with no names given, Overlaps is never true and
            // OnChanged is never called.
            _relevantFieldNames = new HashSet<FieldName>(relevantFieldNames);
        }


        public void Register(ICoreDataObject coreDataObject)
        {
            CoreDataObject = coreDataObject;
            // The subscription is made before OnRegistered runs, so edits made there raise the
            // event but are dropped by the _invokingRule check.
            CoreDataObject.FieldValuesChanged += OnFieldValuesChanged;

            _invokingRule = true;
            try
            {
                OnRegistered();
            }
            catch (Exception ex)
            {
                Logger.Error("Failed handling initial state.", ex);
            }
            finally
            {
                _invokingRule = false;
            }
        }


        protected virtual void OnRegistered()
        {
        }


        private void OnFieldValuesChanged(ICoreDataObject coreDataObject, CoreDataObjectFieldValuesChangedEventArgs eventArgs)
        {
            // Example: with relevant names {A, B}, a change of {B, C} overlaps and OnChanged runs;
            // a change of {C} alone returns here.
            if (_invokingRule || !_relevantFieldNames.Overlaps(eventArgs.ChangedFieldNames))
            {
                return;
            }

            _invokingRule = true;
            try
            {
                OnChanged(eventArgs);
            }
            catch (Exception ex)
            {
                Logger.Error("Failed handling field value change.", ex);
            }
            finally
            {
                _invokingRule = false;
            }
        }


        protected virtual void OnChanged(CoreDataObjectFieldValuesChangedEventArgs eventArgs)
        {
        }
    }
}
